/// <summary>
/// Collects sound and voice asset names as string constants and static readonly arrays of
/// alternatives. The const values are compiled into calling code. Readonly fixes only the array
/// references, so array elements can still be changed at run time. LoyaltyStreet is empty, and
/// LockedStage and LockedSound hold the same name.
/// </summary>
public class Sounds
{
    public static readonly string[] LoyaltyStreet = {
    };

    public const string LockedStage = "Stage_Locked"; 
	public const string IceBallUsed = "IceballShatter"; 

    public const string MainMenuMusicIntro = "Hit_The_Floor_15s_Intro";
    public const string MainMenuMusicLoop = "Hit_The_Floor_30s_Loop";

    public const string MatchFound = "SFX_Universal_UI_CompetitiveMatch_OpponentFound_01";
    public const string SearchingForOpponetLoop = "SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01";

    public const string Lose = "Stage_Lose";
    public const string Win = "Stage_Win";

    public const string CountDown = "Timer_Countdown";
    public const string TimesUp = "Times_Up";

    public const string FootSound = "Footwear";
    public const string ClothChange = "SFX-GUI-ClothingChange";
    public const string LockedSound = "Stage_Locked";

    public static readonly string[] MatchLoseVOs = { "Good_Effort", "Give-It-Another-Go", "Try-Again-Mate", "Well-Played", "Unlucky" };

    public static readonly string[] MatchWonVOs = { "Great-Win", "Well-Played", "What-A-Finish", "Great-Game" };

    public static readonly string[] LookingGood = { "Looking-Good", "Nice-Style" };
}
