using System;

/// <summary>
/// Ranges the figures of a bot's profile page are drawn from, for one stage: matches played,
/// percentages of matches won, of shots taken, scored and blocked, balls unlocked, the highest
/// stadium tier and medals earned.
/// </summary>
[Serializable]
public class BotProfileData
{
	public Stage _Stage;
	public IntRange _TotalMatchesPlayedRange = new IntRange();
	public IntRange _TotalMatchesWonRange = new IntRange();
	public IntRange _MaxStadiumTierRange = new IntRange();
	public IntRange _TotalLifeTimeShotsRange = new IntRange();
	public IntRange _TotalGoalsScoredRange = new IntRange();
	public IntRange _TotalGoalsBlockedRange = new IntRange();
	public IntRange _TotalBallsUnlockedRange = new IntRange();
	public IntRange _TotalMedalsEarnedRange = new IntRange();
}
