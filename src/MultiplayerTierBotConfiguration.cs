using System;
using System.Collections.Generic;

/// <summary>
/// The bot profiles of one game mode, one per tournament stage.
/// </summary>
[Serializable]
public class MultiplayerTierBotConfiguration
{
	public StageManager.Mode _Mode;
	public List<MultiplayerBotProfileConfiguration> _BotProfiles = new List<MultiplayerBotProfileConfiguration>();
}
