using System;

/// <summary>
/// The player's record of one career match, kept in the user data: the three match balls
/// earned, the best score and whether the level's bag was given.
/// </summary>
[Serializable]
public class MatchInfo
{
    /// <summary>
    /// Index of the career match (0-based).
    /// </summary>
    public int index;
    public uint highScore;
    public bool[] matchBalls = new bool[3];
    public bool bagAwarded;
}
