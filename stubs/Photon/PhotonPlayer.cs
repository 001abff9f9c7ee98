// Stand-in for PhotonPlayer (Photon PUN classic): a player in a room. Offline there is only the local player;
// its custom properties are kept and their changes raise OnPhotonPlayerPropertiesChanged.
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
    private string mNickName = string.Empty;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        IsLocal = isLocal;
        ID = actorID;
        mNickName = name ?? string.Empty;
        CustomProperties = new Hashtable();
    }

    /// <summary>Actor number in the room; -1 until the local player first enters a room.</summary>
    public int ID { get; internal set; }

    public readonly bool IsLocal;

    public string NickName
    {
        get { return mNickName; }
        set { mNickName = value ?? string.Empty; }
    }

    public string UserId { get; internal set; }

    /// <summary>Set when a player left for a while but may come back; the local player is always active.</summary>
    public bool IsInactive { get; internal set; }

    public bool IsMasterClient
    {
        get { return PhotonNetwork.masterClient == this; }
    }

    public Hashtable CustomProperties { get; internal set; }

    public Hashtable AllProperties
    {
        get
        {
            Hashtable all = (Hashtable)CustomProperties.Clone();
            all[(byte)255] = NickName;
            return all;
        }
    }

    /// <summary>
    /// Stores the string-keyed entries (a null value deletes its key) and raises
    /// OnPhotonPlayerPropertiesChanged with [player, changed properties]. When expectedValues is given and
    /// the current values differ, nothing is written and false is returned.
    /// </summary>
    public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null)
        {
            return false;
        }
        if (!CustomProperties.Matches(expectedValues))
        {
            return false;
        }
        Hashtable changed = propertiesToSet.StringKeysOnly();
        CustomProperties.MergeDeletingNulls(changed);
        PhotonNetwork.AnnounceChange("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, changed });
        return true;
    }

    public static PhotonPlayer Find(int ID)
    {
        return PhotonNetwork.networkingPeer.GetPlayerWithId(ID);
    }

    public override string ToString()
    {
        return "#" + ID.ToString("00") + " '" + NickName + "'" + (IsInactive ? " (inactive)" : string.Empty) + (IsMasterClient ? " (master)" : string.Empty);
    }
}
