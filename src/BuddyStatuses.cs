/// <summary>
/// String constants for buddy and player statuses, compared with RemotePlayerData.buddyStatus and
/// passed to GSPlayerStatus.Set.
/// </summary>
public class BuddyStatuses
{
    public const string Pending = "Pending";
	public const string Waiting = "Waiting";
    public const string Declined = "Declined";
    public const string Decline = "Decline";
    public const string Approved = "Approved";
    public const string Online = "Online";
    public const string Offline = "Offline";
    public const string Busy = "Busy";
}
