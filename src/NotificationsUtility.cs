/// <summary>
/// Helpers of the in-game notifications.
/// </summary>
public static class NotificationsUtility
{
	/// <summary>
	/// Who queues a notification popup, as its priority in UserNotifyManager (the highest is shown
	/// first).
	/// </summary>
	public enum NotificationCaller
	{
		SpecialOffer = 100
	}
}
