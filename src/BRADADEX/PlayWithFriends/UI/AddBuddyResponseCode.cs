/*
 * Result codes for an add-buddy request, with NONE as the zero default.
 */
namespace BRADADEX.PlayWithFriends.UI
{
    public enum AddBuddyResponseCode
    {
        NONE,
        SUCCESS,
        FAILED,
        ERROR
    }
}
