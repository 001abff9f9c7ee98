/*
 * XML-serializable profile for one bot difficulty: integer ranges for the player stats a bot
 * shows, for the bot's own score and shots, and a float range for kick time. Several XML element
 * names differ from their field names, such as LevelRange for _LevelPlayedRange.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

public class MultiplayerBotProfileData {

	[XmlElement("BotType")]
	public MultiplayerBotDifficulty _BotType;

	[XmlElement("PlayerScoreRange")]
	public IntRange _PlayerScoreRange;

	[XmlElement("LevelRange")]
	public IntRange _LevelPlayedRange;

	[XmlElement("WinningStreakRange")]
	public IntRange _WinningStreakRange;

	[XmlElement("MatchesPlayedRange")]
	public IntRange _MatchesPlayedRange;

	[XmlElement("WinPercentageRange")]
	public IntRange _WinPercentageRange;

	[XmlElement("BotScoreRange")]
	public IntRange _ScoreRange;

	[XmlElement("ShotsRange")]
	public IntRange _ShotsRange;

	[XmlElement("KickTimeRange")]
	public FloatRange _KickTimeRange;
}
