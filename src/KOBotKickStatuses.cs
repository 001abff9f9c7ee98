using System;
using BRADADEX.WebService;

/// <summary>
/// What a bot does on one of its kicks: whether it scores (shot 1) or misses (0), the ball and its
/// level, and the ability it uses (None for none).
/// </summary>
[Serializable]
public class KOBotKickStatuses
{
	public int shot;
	public string ballToUse;
	public int ballLevel;
	public GameItem.AbilityType abilityToUse = GameItem.AbilityType.None;
}
