using System;
using UnityEngine;
using TalmeVia.GamePlay.ViewObserver;
using SelneRa.Gameplay;
using SelneRa.Networking;

public class CGPhotonView : PhotonView
{
    #region Properties
    public static Action<object> OnGOInstantiateInRoom;
    public static Action<PhotonView> OnViewDestroyedInRoom;
    
    /// <summary>
    /// Seconds between ownership checks; each check resets the component states after this delay.
    /// </summary>
    [SerializeField] private float mOwnershipMonitorDelay = 0.3f;
    
    // Used to monitor ownership of this view. Sometimes the server prefer to give the ownership to other object.
    // This happens in rairly cases and stuck the game
    private float mElapsedMonitorTime;

    private bool pValidState
    {
        get { return (StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || 
              StageManager.CurrentMatchType == MatchData.Type.TurnbasedTargetShooting); }
    }
    #endregion /* PROPERTIES */
    
    #region Unity Callbacks

    protected internal void Awake()
    {
        if (photonView)
        {
            // Set observer views in an automated state and before the prefabs behaviours awake are called
            // IMPORTANT: Photon will not be able to instantiate a game object if the view id is other than 0
            photonView.viewID = 0;
        }
        
        base.Awake();
    }

    void OnEnable()
    {
        // Observer components run only in the turn-based match types; in other types they stay
        // off.
        SetComponentsMonoState(pValidState);

        ResetElapsedMonitorTime();
    }

    // MonoBehaviour Method
    void Update()
    {
        if (pValidState)
        {
            if (mElapsedMonitorTime > 0)
            {
                mElapsedMonitorTime -= Time.deltaTime;
                if (mElapsedMonitorTime <= 0)
                {    
                    Player player = PlayerManager.GetLocalPlayer<Player>();
                    if (player != null)
                    {
                        // Observers run their update only while it is not the local player's turn,
                        // so the player in turn is not overwritten by incoming sync.
                        SetComponentsBaseState(!player.pIsCurrentTurn);
                        
                        if (!CGMultiplayerManager.pIsConnected || !CGMultiplayerManager.pIsInRoom)
                        {
                            // Without a connection or a room there is nothing to sync, so the
                            // observer components are turned off.
                            SetComponentsMonoState(false);
                        }
                        else
                        {
                            SetComponentsMonoState(true);
                        }
                    }
                }
            }
            else
            {
                // The timer has expired, so it restarts, giving one check every
                // mOwnershipMonitorDelay seconds.
                ResetElapsedMonitorTime();
            }
        }
    }

    /// <summary>
    /// Set the state for all the photon observer components. By this way we ensure the network synchronization in an easy way
    /// The turn based game type requires this behaviour
    /// </summary>
    /// <param name="state"></param>
    private void SetComponentsMonoState(bool state)
    {
        if (ObservedComponents != null)
        {
            for (int i = 0; i < ObservedComponents.Count; i++)
            {
                if (ObservedComponents[i] != null)
                {
                    ((MonoBehaviour) ObservedComponents[i]).enabled = state;
                }
            }
        }
    }
    
    /// <summary>
    /// Set the state for all the photon observer components base.
    /// By this way we ensure the network synchronization in an easy way using our base serialization methods.
    /// </summary>
    /// <param name="state"></param>
    private void SetComponentsBaseState(bool state)
    {
        if (ObservedComponents != null)
        {
            for (int i = 0; i < ObservedComponents.Count; i++)
            {
                if (ObservedComponents[i] != null && ObservedComponents[i] is BradadexPhotonViewObserverBase)
                {
                    (ObservedComponents[i] as BradadexPhotonViewObserverBase).pRunUpdate = state;
                }
            }
        }
    }

    void OnDestroy()
    {
        // Calls the base view's own cleanup first, then tells listeners which view went away.
        photonView.OnDestroy();
        
        if (OnViewDestroyedInRoom != null)
        {
            OnViewDestroyedInRoom(photonView);
        }
    }
    #endregion /* UNITY CALLBACKS */

    #region Private Functions
    private void ResetElapsedMonitorTime()
    {
        mElapsedMonitorTime = mOwnershipMonitorDelay;
    }
    #endregion /* PRIVATE FUNCTIONS */
}
