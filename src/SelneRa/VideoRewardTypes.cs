/*
 * Rewards a video ad can grant, from Coins (0) to the generic Reward (11).
 */
namespace SelneRa
{
    public enum VideoRewardTypes
    {
        Coins,
        Cash,
        Energy,
        ExtraKick,
        ExtraTime,
        FreeKick,
        TournamentRound,
        FreeCoins,
        FreeBooster,
        DoubleReward,
        TimerSpeedup,
        Reward
    }
}
