// Stand-in for RoomOptions, TypedLobby and RaiseEventOptions (Photon PUN classic): the settings handed to
// PhotonNetwork's room and event calls.
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomOptions
{
    public bool IsVisible = true;

    public bool IsOpen = true;

    /// <summary>0 means no limit.</summary>
    public byte MaxPlayers;

    public int PlayerTtl;

    public int EmptyRoomTtl;

    public bool PublishUserId;

    public Hashtable CustomRoomProperties;

    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();

    public string Name;

    public TypedLobby()
    {
        Name = string.Empty;
    }

    public TypedLobby(string name)
    {
        Name = name ?? string.Empty;
    }

    public bool IsDefault
    {
        get { return string.IsNullOrEmpty(Name); }
    }
}

public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();

    /// <summary>
    /// The game's own ReceiverGroup (src/Enums.cs: Others = 0, All = 1, MasterClient = 2); it is read by its
    /// number. Left null it means Others.
    /// </summary>
    public System.Enum Receivers;

    /// <summary>When set, only these actor numbers receive the event.</summary>
    public int[] TargetActors;

    internal int ReceiverNumber
    {
        get { return Receivers == null ? 0 : System.Convert.ToInt32(Receivers); }
    }
}
