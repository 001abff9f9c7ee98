using System;

/// <summary>
/// An achievement the player is working toward (the list handed to GetRunningAchievements'
/// callback).
/// </summary>
[Serializable]
public class CGAchievementProgress
{
}
