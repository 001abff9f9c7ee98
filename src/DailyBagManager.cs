using System;
using UnityEngine;
using SelneRa;

/// <summary>
/// Watches the player's daily bags (the "next" times the server sends with the player data and
/// the match results): OnBagReady reports, each time it changes, whether the soonest daily bag
/// can be opened now; OnRewardClaimed is for a daily bag's reward being taken (nothing in the
/// game takes one yet). Reached through pInstance, set when the component wakes.
/// </summary>
public class DailyBagManager : MonoBehaviour
{
	public static DailyBagManager pInstance { get; private set; }

	public event Action<bool> OnBagReady;
	public event Action OnRewardClaimed;

	/// <summary>
	/// Seconds between two looks at the daily bag times.
	/// </summary>
	public float _CheckInterval = 1f;

	private bool? mIsBagReady = null;
	private float mNextCheckTime = 0f;

	void Awake()
	{
		if (pInstance == null)
		{
			pInstance = this;
		}
	}

	void OnDestroy()
	{
		if (pInstance == this)
		{
			pInstance = null;
		}
	}

	void Update()
	{
		if (Time.realtimeSinceStartup < mNextCheckTime)
		{
			return;
		}
		mNextCheckTime = Time.realtimeSinceStartup + _CheckInterval;

		bool isReady = pIsBagReady;
		if (mIsBagReady != isReady)
		{
			mIsBagReady = isReady;
			if (OnBagReady != null)
			{
				OnBagReady(isReady);
			}
		}
	}

	/// <summary>
	/// True when the player has daily bags and the soonest one's time (server epoch seconds) has
	/// come.
	/// </summary>
	public bool pIsBagReady
	{
		get
		{
			if (UserData.pPlayer == null || UserData.pPlayer.dailyBagsNext == null || UserData.pPlayer.dailyBagsNext.Length == 0)
			{
				return false;
			}
			return UserData.GetDailyBagsNext() <= ServerTime.pEpochTime;
		}
	}
}
