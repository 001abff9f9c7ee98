using System;

/// <summary>
/// The career figures shown on a bot's profile page.
/// </summary>
[Serializable]
public class KOBotProfileStats
{
	public int TotalMatchesPlayed;
	public int TotalMatchesWon;
	public int TotalGoals;
	public int TotalMedalsWon;
	public int WinningStreak;
}
