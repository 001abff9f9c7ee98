/*
 * Network lifecycle event codes, from InitComplete (0) to OnRecievingDataFromOthers (12), and the
 * callback that delivers one.
 */
namespace SelneRa.Networking
{
    public enum CGNetworkEventCode
    {
        InitComplete,
        InitFailed,
        ConnectedToServer,
        ConnectionLost,
        JoinedLobby,
        LeftLobby,
        CreatedRoom,
        JoinedRoom,
        JoinRoomFailed,
        LeftRoom,
        OtherPlayerConnected,
        OtherPlayerDisconnected,
        OnRecievingDataFromOthers
    }

    /// <summary>
    /// Any extra data travels in the params array, so a listener must know for each code what
    /// eventObjects holds.
    /// </summary>
    public delegate void NetworkEventCallback(CGNetworkEventCode inEventCode, params object[] eventObjects);
}
