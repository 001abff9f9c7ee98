/*
 * Reward kinds an achievement can grant, with End as the last value, 6.
 */
namespace SelneRa.Gameplay.Achievements
{
    public enum AchievementRewardType
    {
        HardCurrency,
        SoftCurrency,
        Energy,
        Ball,
        AvatarItems,
        Bag,
        End
    }
}
