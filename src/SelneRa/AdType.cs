/*
 * Ad formats a provider can load or show, from Banner (0) to Offerwall (4).
 */
namespace SelneRa
{
    public enum AdType
    {
        Banner,
        Interstitial,
        Video,
        RewardVideo,
        Offerwall
    }
}
