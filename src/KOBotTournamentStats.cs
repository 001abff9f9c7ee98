using System;

/// <summary>
/// A bot's tournament cups, kept as JSON in its player properties.
/// </summary>
[Serializable]
public class KOBotTournamentStats
{
}
