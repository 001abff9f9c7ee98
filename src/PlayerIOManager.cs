/*
 * A singleton hub giving static access to the player's UserData, the PlayerIODatabase, an offline
 * blitz server and the energy manager, creating most of them lazily on first use. The database is
 * the exception: it stays null until SetDatabase is called.
 */
using UnityEngine;
using SelneRa;
using PlayerIOManagment;

public class PlayerIOManager : Singleton<PlayerIOManager>
{
    #region Instance variables (5)

    PlayerIODatabase _playerIODatabase = null;
    OfflineBlitzServer blitzServer = null;

    EnergyManager _energySystem;

    #endregion Instance variables

    #region Properties (2)
    public BullyFSM fsm
    {
        get
        {
            return BullyFSM.pInstance;
        }
    }

    public static UserData UserData
    {
        get
        {
            // Loads UserData on first access when no instance exists yet.
            if (global::UserData.pInstance== null)
                global::UserData.Load();
            return global::UserData.pInstance;
        }
    }

    public static PlayerIODatabase Database
    {
        get
        {
            return Instance._playerIODatabase;
        }
    }

    public static OfflineBlitzServer BlitzServer
    {
        get
        {
            // Created on first request and reused afterwards; Instance must already exist.
            if (Instance.blitzServer == null)
            {
                Instance.blitzServer = new OfflineBlitzServer();
            }

            return Instance.blitzServer;
        }
    }

    public static EnergyManager Energy
    {
        get
        {
            //NOTE: Dynamically generated Energy manager instane to make optional, so that we don't need to put energyManager object manually
            if (Instance != null && Instance._energySystem == null)
            {
                Instance._energySystem = EnergyManager.GetInstance();
            }
            else if (Instance == null)
            {
                return EnergyManager.GetInstance();
            }

            return Instance._energySystem;
        }
    }
    #endregion Properties

    #region Unity lifecycle methods

    void Awake()
    {
        RegisterSingleton(this);
    }


    #endregion Unity lifecycle methods

    #region Public methods (1)

    public void SetDatabase()
    {
        // Replaces any existing database on the singleton, even when called on a different
        // PlayerIOManager.
        Instance.SetNewDatabase();
    }

    #endregion Public methods

    #region Private methods (2)


    void SetNewDatabase()
    {
        _playerIODatabase = new PlayerIODatabase();
    }

    #endregion Private methods
}
