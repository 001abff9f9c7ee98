/*
 * Callbacks for network lifecycle events: one generic entry taking a CGNetworkEventCode with its
 * data, plus one method per event, such as connection loss with its cause data or another player
 * connecting or disconnecting.
 */
namespace SelneRa.Networking
{
    public interface INetworkManagerCallbacks
    {
        void OnNetworkEventCallback(CGNetworkEventCode inEvent, params object[] eventData);
        void OnInitComplete();
        void OnInitFailed();
        void OnConnectedToServer();
        void OnConnectionLost(object[] causeData);
        void OnJoiningLobby();
        void OnLeavingLobby();
        void OnCreatingRoom();
        void OnJoiningRoom();
        void OnJoinRoomfailed();
        void OnLeavingRoom();
        void OnOtherPlayerConnected(object newPlayer);
        void OnOtherPlayerDisconnected(object playerDisconnected);
    }
}
