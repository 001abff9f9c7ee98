/*
 * Every achievement identifier: 54 members numbered from 0 (FirstVictory) to 53 (LeagueStarting)
 * in declaration order.
 */
namespace SelneRa.Gameplay.Achievements
{
    public enum AchievementType
    {
        /// <summary>
        /// Values are positional, so inserting or reordering a member shifts the number of every
        /// member after it, and anything keyed by the numeric value would then name a different
        /// achievement.
        /// </summary>
        FirstVictory,
        BringItOn,
        MakingItAHabit,
        KeepEmComing,
        GottaOwnEmAll,
        SurpriseLoot,
        GottoLookGood,
        GoldenBoot,
        TestingMyLuck,
        WhoaWhatWasThat,
        GenericAchievementIcon,
        StillFriendsRight,
        NewOutfit,
        CornerShots,
        Dominate,
        Unstoppable,
        LookingGood,
        TheHighPointers,
        Domination,
        BestServedCold,
        StartingTheJourney,
        ClimbingUp,
        GoingSteady,
        SeasonedPlayer,
        LeavingTheRest,
        PlayLiveMatch,
        FirstWin,
        WinLiveMatches,
        ReachMedalCount,
        WinAgainstFriends,
        CollectBalls,
        CollectBags,
        CollectAvatarItems,
        WinTournaments,
        ScoreGoals,
        AddFriends,
        SendGifts,
        PlaySpinner,
        FirstTimeBoosterUse,
        UseAllBoosters,
        MaxComboOnce,
        MaxComboMultipleTimes,
        NoShotsMissed,
        GetEven,
        CustomizeAvatar,
        ShareVictory,
        Perfection,
        Perfectionist,
        ChallengeRandomPlayer,
        Explorer,
        CompleteOneCity,
        CornerGoals,
        LoseMatchAndWinRematch,
        LeagueStarting
    }
}
