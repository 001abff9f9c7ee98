/// <summary>
/// Platform service achievements named by the social screens; each value is the index of its
/// category in CGGooglePlayAchievements (adding a friend is category 2, as the friend accepted
/// and friend request screens use it).
/// </summary>
public static class AchievementEnums
{
	public static class Achievements
	{
		public const int ACHIEVEMENT_BARPLAY_APP_ADD_FRIENDS = 2;
	}
}
