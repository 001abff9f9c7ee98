using System;

/// <summary>
/// What the player's friends did on a career match, as the career map receives it. The map
/// shows nothing of it yet, so it carries no fields.
/// </summary>
[Serializable]
public class MatchSocialInfo
{
}
