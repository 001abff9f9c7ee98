using System;

/// <summary>
/// How many tactic cards (audibles) a bot of one stage plays in a match.
/// </summary>
[Serializable]
public class AudibleUsageData
{
	public Stage _Stage;
	public int _Usage;
}
