/// <summary>
/// Achievements of the platform service (Google Play / Game Center) that the boosters count
/// toward. Each ID is the index of its category in CGGooglePlayAchievements, the data that
/// CGGooglePlayAchievementManager reads.
/// </summary>
public static class CGAchievements
{
	public static class ID
	{
		public const int COMBO_BUSTER = 0;
		public const int COMBO_BOOSTERS = 1;
		public const int WOOZ_BALL = 5;
		public const int BRR_BALL = 6;
	}
}
