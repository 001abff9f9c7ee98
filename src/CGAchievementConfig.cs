using System;

/// <summary>
/// How an achievement is set up: its id, its icon, and the count the player has to reach at each
/// of its levels (count[0] for the first level).
/// </summary>
[Serializable]
public class CGAchievementConfig
{
	public int id;
	public string icon;
	public int[] count;
}
