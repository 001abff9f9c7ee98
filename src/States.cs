/// <summary>
/// Names the states used with fsm.ChangeState and compared with fsm.current.name as string
/// constants. Matching is by exact string, so each value must stay unique and equal the name the
/// state machine reports. Spacing varies, for example "Single Player" and "MainMenu".
/// </summary>
public class States
{
	public const string SinglePlayer         = "Single Player";
	public const string Home                 = "Home";
	public const string StageSelect          = "Stage Select";
	public const string MatchSelect          = "Match Select";
	public const string Blitz                = "Blitz";
	public const string PostMatch            = "Post Match";
    public const string PostMatchFail        = "Post Match Fail";
	public const string LockerRoom           = "Locker Room";
    public const string Leaderboard          = "Leaderboard";
    public const string BlitzPreMatch        = "Blitz Pre Match";
    public const string QuestInfo            = "Quest Info";
    public const string CareerMap            = "Career Map";
    public const string Achievements         = "Achievements";
    public const string Multiplayer          = "Multiplayer";
    public const string OneVsOne             = "OneVsOne";
    public const string KOTournament         = "KOTournament";
    public const string MainMenu = "MainMenu";

    public const string ChallengeFriends = "ChallengeFriends";
    public const string PlayWithFriends  = "PlayWithFriends";

    public const string TurnBased = "TurnBased";
}
