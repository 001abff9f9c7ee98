/// <summary>
/// Google Play Games ids used by the game.
/// </summary>
public static class GPG
{
	/// <summary>
	/// The staged achievements, by their index in the CGGooglePlayAchievements data.
	/// </summary>
	public static class EGPGAchievements
	{
		public const int ACH_PLAY_TOURNAMENT = 0;
	}
}
