/*
 * Holds one player's tally for a multiplayer match as public fields. The defaults are an empty
 * name, no icon, zero counts and a Lost status.
 */
using UnityEngine;

public class MultiplayerScoreCard
{
    public string _Name = string.Empty;
    public Texture _PlayerIcon = null;
    public int _Score = 0;
    public int _AttemptedShots = 0;
    public int _GoalsScored = 0;
    public int _MaxComboAchieved = 0;
    public int _Reward = 0;
    public int _Streak = 0;
    public int _CurrentShotScore = 0;
    public MultiplayerMatchResult _MatchStatus = MultiplayerMatchResult.Lost;
}
