/// <summary>
/// Placement modes by game screen or match outcome, from SinglePlayer (0) to FTUE (10).
/// </summary>
public enum PositionMode
{
    SinglePlayer,
    LockerRoom,
    Home,
    PostMatch,
    FailMatch,
    PostChallenge,
    FailChallenge,
    ChallengeAcceptedFromLeft,
    ChallengeAcceptedFromRight,
    MatchMakingIn,
    FTUE
}
