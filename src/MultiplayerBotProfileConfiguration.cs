using System;

/// <summary>
/// How a bot plays a match of one tournament stage: how many shots it takes, by how much (percent)
/// it aims to beat the best player's average score, and when (seconds into the match) it kicks.
/// </summary>
[Serializable]
public class MultiplayerBotProfileConfiguration
{
	public TournamentStages _Stage;
	public IntRange _ShotsRange = new IntRange();
	public IntRange _ScoreMargin = new IntRange();
	public FloatRange _KickTimeRange = new FloatRange();
}
