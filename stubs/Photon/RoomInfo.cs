// Stand-in for RoomInfo and Room (Photon PUN classic). Offline the only room is the one this process entered;
// its custom properties are kept and their changes raise OnPhotonCustomRoomPropertiesChanged on every behaviour.
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomInfo
{
    protected string mName;

    internal RoomInfo(string roomName, Hashtable customProperties)
    {
        mName = roomName;
        CustomProperties = new Hashtable();
        if (customProperties != null)
        {
            CustomProperties.MergeDeletingNulls(customProperties.StringKeysOnly());
        }
        IsOpen = true;
        IsVisible = true;
    }

    public string Name
    {
        get { return mName; }
    }

    public Hashtable CustomProperties { get; internal set; }

    public bool IsOpen { get; set; }

    public bool IsVisible { get; set; }

    /// <summary>0 means no limit.</summary>
    public byte MaxPlayers { get; set; }

    public int PlayerCount { get; internal set; }

    public bool RemovedFromList { get; internal set; }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", mName, IsVisible ? "visible" : "hidden", IsOpen ? "open" : "closed", MaxPlayers, PlayerCount);
    }
}

public class Room : RoomInfo
{
    internal Room(string roomName, RoomOptions options) : base(roomName, options != null ? options.CustomRoomProperties : null)
    {
        if (options != null)
        {
            IsOpen = options.IsOpen;
            IsVisible = options.IsVisible;
            MaxPlayers = options.MaxPlayers;
            PlayerTtl = options.PlayerTtl;
            EmptyRoomTtl = options.EmptyRoomTtl;
            PropertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
        }
        else
        {
            PropertiesListedInLobby = new string[0];
        }
    }

    public string[] PropertiesListedInLobby { get; private set; }

    public string[] ExpectedUsers { get; internal set; }

    /// <summary>Milliseconds a player who left stays inactive in the room.</summary>
    public int PlayerTtl { get; set; }

    /// <summary>Milliseconds an empty room is kept.</summary>
    public int EmptyRoomTtl { get; set; }

    /// <summary>
    /// Stores the string-keyed entries (a null value deletes its key) and raises
    /// OnPhotonCustomRoomPropertiesChanged with the changed entries. When expectedValues is given and the
    /// current values differ, nothing is written and false is returned.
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
        PhotonNetwork.AnnounceChange("OnPhotonCustomRoomPropertiesChanged", changed);
        return true;
    }
}
