/*
 * Callback passing the currency id and amount of a granted reward.
 */
namespace SelneRa
{
    public delegate void RewardHanlder(string currencyId, int inRewardAmount);
}
