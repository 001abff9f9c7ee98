using UnityEngine;

/// <summary>
/// Keeps the player's persistent data on the device (PlayerPrefs, as JSON): tutorial flags,
/// unlocked articles, level attempts and challenge scores. Persistent is read from the prefs on
/// first use; Save writes it back.
/// </summary>
public class Data : Singleton<Data>
{
    public const string PERSISTENT_DATA_KEY = "PersistentData";

    static PersistentData mPersistent;

    public static PersistentData Persistent
    {
        get
        {
            if (mPersistent == null)
                Load();
            return mPersistent;
        }
    }

    void Awake()
    {
        RegisterSingleton(this);
    }

    static void Load()
    {
        string json = PlayerPrefs.GetString(PERSISTENT_DATA_KEY, string.Empty);
        if (!string.IsNullOrEmpty(json))
        {
            try
            {
                mPersistent = json.FromJson<PersistentData>();
            }
            catch (System.Exception e)
            {
                Debug.LogError("Data::Load : the saved persistent data could not be read : " + e.Message);
            }
        }

        if (mPersistent == null)
            mPersistent = new PersistentData();
    }

    public void Save()
    {
        PlayerPrefs.SetString(PERSISTENT_DATA_KEY, Persistent.ToJson());
        PlayerPrefs.Save();
    }
}
