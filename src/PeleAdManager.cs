using SelneRa;

/// <summary>
/// Rewarded videos of the free-cash offers; they share the limits and counters of
/// RenbevikAdManager.
/// </summary>
public static class PeleAdManager
{
	public static void ShowRewardAds(VideoRewardTypes inRewardType, AdStateHandler inAdStateHandler, string inPlacement)
	{
		RenbevikAdManager.ShowRewardAds(inRewardType, inAdStateHandler, inPlacement);
	}
}
