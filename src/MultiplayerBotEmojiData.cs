using System;
using SelneRa;

/// <summary>
/// The emojis and quick-chat messages a bot may send at one moment of a match, and how many.
/// </summary>
[Serializable]
public class MultiplayerBotEmojiData
{
	public MultiplayerBotEmojiLoc _Placement;
	public IntRange _MaxEmojisAllowed = new IntRange();
	public EmojiData.EmojiItem[] _Emojis = new EmojiData.EmojiItem[0];
}
