/// <summary>
/// Whether a match was played in this session; the reminder notification about a session
/// without a match reads it.
/// </summary>
public static class LNotificationNoMatchPlayedLastSession
{
	public static bool _IsMatchPlayedInCurrentSession;
}
