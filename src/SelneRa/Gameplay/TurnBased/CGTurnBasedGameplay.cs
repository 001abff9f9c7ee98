/*
 * Adds a CGPhotonTurnManager to this GameObject on Awake and publishes it in the static Manager
 * field, which any later instance overwrites.
 */
using UnityEngine;

namespace SelneRa.Gameplay.TurnBased
{
    public class CGTurnBasedGameplay : MonoBehaviour
    {
        public static ITurnManager Manager;
        
        // MonoBehaviour Methods
        void Awake()
        {
            Manager = gameObject.AddComponent<CGPhotonTurnManager>();
        }
    }
}
