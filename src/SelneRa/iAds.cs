/*
 * Contract for an ad provider: initialise with app id and key, check whether a format is loaded or
 * available, show, hide or destroy ads of each format. Each show call reports its state through an
 * AdStateHandler; reward videos and offerwalls also take a RewardHanlder that receives the granted
 * currency and amount.
 */
namespace SelneRa
{
    public interface iAds
    {
        void Init(string inAppId, string inKey);
        bool IsAdLoaded(AdType inType);
        void ShowBannerAd(object inObject, AdStateHandler inBannerStateHandler);
        void ShowVideoAd(AdStateHandler inVideoAdStateHandler);
        void ShowInterstitialAd(object inObject, AdStateHandler inInsterstatialStateHandler);
        void ShowPlacementAd(string placementId, AdStateHandler inBannerStateHandler);
        void ShowRewardVideo(string inCurrencyName, AdStateHandler inRewardAdStateHandler, RewardHanlder inRewardHandler, bool inShowNativeRewardMsg);
        void ShowOfferwall(string inCurrencyName, AdStateHandler inOfferwallStateHandler, RewardHanlder inRewardHandler);
        void HideBannerAd();
        void DestroyBanner();
        void DestroyInterstitial();
        void FetchAds();
        bool IsAdAvailable(AdType inType);
    }
}
