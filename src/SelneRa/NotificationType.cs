/*
 * Notification kinds, with NONE (0) as the default and VERSION_UPDATE last at 7.
 */
namespace SelneRa
{
    public enum NotificationType
    {
        NONE,
        ONLINE_FRIENDS,
        OFFLINE_CHALLENGES,
        PENDING_ACHIVEMENTS_NOTIFICATION,
        ONLINE_CHALLENGE,
        ACHIEVEMENT_COMPLETE_IN_UI,
        FRIEND_REQUEST,
        VERSION_UPDATE
    }
}
