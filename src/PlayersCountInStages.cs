/// <summary>
/// The knock-out stage a number of players starts at: each stage's matches take playersPerMatch
/// players and send one on, so the final has playersPerMatch players, the semi-final
/// playersPerMatch², and so on.
/// </summary>
public static class PlayersCountInStages
{
	public static TournamentStages FindTournamentStage(int playersCount, int playersPerMatch)
	{
		if (playersCount <= 0)
		{
			return TournamentStages.None;
		}
		if (playersPerMatch <= 1)
		{
			return TournamentStages.Final;
		}

		int stage = (int)TournamentStages.Final;
		long playersInStage = playersPerMatch;
		while (playersInStage < playersCount && stage < (int)TournamentStages.PreQuarter)
		{
			playersInStage *= playersPerMatch;
			stage++;
		}
		return (TournamentStages)stage;
	}
}
