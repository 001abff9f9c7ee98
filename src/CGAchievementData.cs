using System;
using BRADADEX.WebService;

/// <summary>
/// An achievement level the player completed: the achievement's id, the level reached (index,
/// 1 for the first level), the banner text ("{X}" stands for the level's count) and the rewards
/// it gives.
/// </summary>
[Serializable]
public class CGAchievementData
{
	public int id;
	public int index;
	public string banner_text;
	public Rewards[] rewards;
}
