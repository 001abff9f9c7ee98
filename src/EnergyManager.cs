using System;
using BRADADEX;
using BRADADEX.WebService;
using Newtonsoft.Json;
using SelneRa;
using UnityEngine;

/// <summary>
/// The player's lives (energy): how many there are, the most the timer refills to, the
/// unlimited-lives window bought in the store, and the lives won from video ads up to the daily
/// ad limit. The count lives in the player record; every change goes through it and is told to
/// OnEnergyUpdate listeners as (current, max).
/// </summary>
public class EnergyManager
{
	private const string VIDEO_AD_DATE_KEY = "EnergyVideoAdDate";
	private const string VIDEO_AD_COUNT_KEY = "EnergyVideoAdCount";
	private const string UNLIMITED_PRODUCT_ID = "hearts_unlimited";

	private static EnergyManager mInstance;

	private int mEnergyCount;
	private int mMaxEnergy;

	/// <summary>
	/// Told (current, max) whenever the count or the maximum changes.
	/// </summary>
	public event Action<int, int> OnEnergyUpdate;

	/// <summary>
	/// Made on first use, and filled from the player record when one is loaded.
	/// </summary>
	public static EnergyManager GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = new EnergyManager();
			if (UserData.pPlayer != null)
			{
				mInstance.SetEnergyData(UserData.pPlayer);
			}
		}
		return mInstance;
	}

	public int EnergyCount
	{
		get { return mEnergyCount; }
	}

	public int MaxEnergy
	{
		get { return mMaxEnergy; }
	}

	public bool pHasFullEnergy
	{
		get { return mEnergyCount >= mMaxEnergy; }
	}

	/// <summary>
	/// True for a day after an unlimited-lives product was bought.
	/// </summary>
	public bool pIsUnlimitedEnergyOn
	{
		get
		{
			if (UserData.pInstance == null || UserData.pInstance.PurchaseHistroy == null)
			{
				return false;
			}

			string unlimited24Hours = GameDataConfig.GetString("Unlimited24Hours", "unlimited_hearts_24");
			var purchases = UserData.pInstance.PurchaseHistroy.GetPurchasesWithinTheLast(1);
			if (purchases != null)
			{
				foreach (CGPurchaseHistoryData purchase in purchases)
				{
					if (purchase._ProductId == UNLIMITED_PRODUCT_ID || purchase._ProductId == unlimited24Hours)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// True when a try costing cost lives can start: enough lives, or unlimited lives.
	/// </summary>
	public bool HasEnergy(int cost)
	{
		return pIsUnlimitedEnergyOn || mEnergyCount >= cost;
	}

	/// <summary>
	/// Adds value lives to the player record (a negative value spends them; the count never goes
	/// below 0). Lives from a video ad count against today's ad limit; save writes the local save
	/// at once.
	/// </summary>
	public void AddEnergy(int value, bool isVideoReward = false, bool save = false)
	{
		if (value < 0 && mEnergyCount + value < 0)
		{
			value = -mEnergyCount;
		}

		if (UserData.pPlayer != null)
		{
			// The player record adds the lives and reports the new count back through EnergyUpdate.
			Rewards rewards = JsonConvert.DeserializeObject<Rewards>("{\"energy\":" + value + "}");
			UserData.pPlayer.AddReward(rewards, true);
		}
		else
		{
			EnergyUpdate(mEnergyCount + value, mMaxEnergy);
		}

		if (isVideoReward)
		{
			SetVideoAdCountToday(GetVideoAdCountToday() + 1);
		}

		if (save)
		{
			UserData.Save();
		}
	}

	/// <summary>
	/// Lives won by watching a video ad.
	/// </summary>
	public void AddEnergyViaAd(int value)
	{
		AddEnergy(value, true, true);
	}

	/// <summary>
	/// A video ad for lives makes sense only when lives are limited and not full.
	/// </summary>
	public bool CanShowVideoAd()
	{
		return !pIsUnlimitedEnergyOn && !pHasFullEnergy;
	}

	/// <summary>
	/// True once today's video ads for lives reached the daily limit for energy rewards.
	/// </summary>
	public bool HasAdsLimitReached()
	{
		return GetVideoAdCountToday() >= CGAdManager.GetMaxRewardsAdsPerDay(VideoRewardTypes.Energy);
	}

	/// <summary>
	/// Takes the count and maximum the player record now holds and tells the listeners.
	/// </summary>
	public void EnergyUpdate(int current, int max)
	{
		mEnergyCount = Mathf.Max(0, current);
		mMaxEnergy = max;

		if (OnEnergyUpdate != null)
		{
			OnEnergyUpdate(mEnergyCount, mMaxEnergy);
		}
	}

	/// <summary>
	/// Takes the lives and the maximum from a freshly loaded player record.
	/// </summary>
	public void SetEnergyData(LocalPlayerData player)
	{
		if (player == null)
		{
			return;
		}

		EnergyUpdate(player.energyCurrent, player.energyMax);
	}

	static string GetToday()
	{
		return ServerTime.pCurrentTime.Date.ToString("yyyy-MM-dd");
	}

	/// <summary>
	/// Video ads for lives watched on today's server date; a count from an earlier day reads 0.
	/// </summary>
	static int GetVideoAdCountToday()
	{
		if (PlayerPrefs.GetString(VIDEO_AD_DATE_KEY, string.Empty) != GetToday())
		{
			return 0;
		}
		return PlayerPrefs.GetInt(VIDEO_AD_COUNT_KEY, 0);
	}

	static void SetVideoAdCountToday(int count)
	{
		PlayerPrefs.SetString(VIDEO_AD_DATE_KEY, GetToday());
		PlayerPrefs.SetInt(VIDEO_AD_COUNT_KEY, count);
		PlayerPrefs.Save();
	}
}
