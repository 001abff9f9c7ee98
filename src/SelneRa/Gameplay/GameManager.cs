/*
 * Keeps one GameManager reachable statically: Instance caches the first lookup, and Awake claims
 * the cached slot or removes a later duplicate.
 */
using UnityEngine;

namespace SelneRa.Gameplay
{
    public class GameManager : MonoBehaviour
    {
        private static GameManager mInstance;

        public  GameMode Mode;

        // Public Properties
        public static GameManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    // The lazy lookup covers access before any Awake has run; if no GameManager
                    // exists the result stays null and CurrentMode would throw.
                    mInstance = FindObjectOfType<GameManager>() as GameManager;
                }

                return mInstance;
            }
        }

        public static GameMode CurrentMode
        {
            get { return Instance.Mode; }
        }

        // Methods (MonoBehaviour)
        protected virtual void Awake()
        {
            if (mInstance != null && mInstance != this)
            {
                // Destroy(this) removes only this component, so the duplicate's GameObject stays
                // alive.
                Destroy(this);

                return;
            }

            mInstance = this;
        }

        // Methods (Interface)
        public void StartGame()
        {
        }

        public void PauseGame(bool state)
        {
        }

        public void EndGame()
        {
        }
    }
}
