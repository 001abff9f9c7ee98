using System;
using System.Collections.Generic;

/// <summary>
/// The bots of one medal band: for each game mode the bot profiles by tournament stage. A bot
/// keeps the band it was given (as JSON in its player properties).
/// </summary>
[Serializable]
public class MultiplayerXPLevelBotConfiguration
{
	public IntRange _Medals = new IntRange();
	public List<MultiplayerTierBotConfiguration> _Modes = new List<MultiplayerTierBotConfiguration>();
}
