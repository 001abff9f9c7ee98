using System;
using SelneRa;

/// <summary>
/// The names the multiplayer bots play under, from the server configuration ("BotNames").
/// </summary>
public class BotNames
{
	public const string GDATACONFIG_KEY_BotNames = "BotNames";

	/// <summary>
	/// Answers with the configured names; when the configuration has none, the callback is not
	/// called (bots then get guest names).
	/// </summary>
	public static void GetBotNames(Action<string[]> onNamesReceived)
	{
		string[] names = GameDataConfig.GetStringArray(GDATACONFIG_KEY_BotNames, null);
		if (names != null && names.Length > 0 && onNamesReceived != null)
		{
			onNamesReceived(names);
		}
	}
}
