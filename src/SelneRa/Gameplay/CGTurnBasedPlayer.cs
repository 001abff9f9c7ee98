/*
 * Extends the Photon-backed player with a TurnBegan hook that does nothing until a subclass
 * overrides it.
 */
using UnityEngine;

using UnityEngine.Events;

namespace SelneRa.Gameplay
{
    public class CGTurnBasedPlayer : CGPhotonPlayer, ITurnBasedPlayerCallback
    {
        #region ITurnBasedPlayerCallback implementation

        public virtual void TurnBegan(int turn)
        {
        }

        #endregion
    }
}
