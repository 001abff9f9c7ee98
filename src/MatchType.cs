/// <summary>
/// Other names that some callers give to the match types of MatchData.Type.
/// </summary>
public static class MatchType
{
    /// <summary>
    /// The standard single-player match: a career match.
    /// </summary>
    public static MatchData.Type Standard { get { return MatchData.Type.Career; } }

    /// <summary>
    /// A career stage match.
    /// </summary>
    public static MatchData.Type STAGE { get { return MatchData.Type.Career; } }

    /// <summary>
    /// A match against a bot: the turn-based match (the bots play the other side).
    /// </summary>
    public static MatchData.Type BOT { get { return MatchData.Type.TurnBasedMultiplayer; } }

    public static MatchData.Type TurnBased { get { return MatchData.Type.TurnBasedMultiplayer; } }
}
