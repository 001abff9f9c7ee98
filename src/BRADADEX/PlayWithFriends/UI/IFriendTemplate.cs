/*
 * Contracts for a friend-list entry that shows, hides and refreshes itself from a
 * RemotePlayerData, and for events handed to a receiver as a params array.
 */
namespace BRADADEX.PlayWithFriends.UI
{
    public interface IFriendTemplate
    {
        void Show();
        void Hide();
        void UpdateTemplate(RemotePlayerData playerData);
        RemotePlayerData pPlayerData { get; set; }
    }

    public interface IFriendTemplateEvent
    {
        void OnEvent(IFriendTemplateEventReceiver eventReceiver);
    }

    public interface IFriendTemplateEventReceiver
    {
        void OnReceive(params object[] eventCode);
    }
}
