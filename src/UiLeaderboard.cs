using System;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using BRADADEX.WebService;

/// <summary>
/// The global (medals) leaderboard screen, and the check of the player's rank on it: the rank
/// seen when a mode is entered is kept as the previous rank, and after a bag is won the new rank
/// is fetched; a better rank shows UiLBProgressPopup, anything else (no rank, no change, a failed
/// fetch) raises OnFetchingRankFailed so the screens waiting on the check go on.
/// </summary>
public class UiLeaderboard : GuiPanel
{
	public const string _AssetPath = "leaderboard/Panel - Leaderboard";
	public const string _PreviousRankKey = "LBPreviousRank";

	public static UiLeaderboard pInstance { get; private set; }

	public static event Action OnFetchingRankFailed;

	public UiLeaderboardItem _ItemTemplate;
	public UIGrid _Grid;

	private List<UiLeaderboardItem> mItems = new List<UiLeaderboardItem>();

	#region Static
	public static void ShowUI()
	{
		if (pInstance != null)
		{
			pInstance.Show(true);
			return;
		}

		UiLoadingCursor.Show(true);
		ResourceManager.Load(_AssetPath, OnLeaderboardLoaded, ResourceManager.ResourceType.Object);
	}

	public static void HideUI()
	{
		if (pInstance != null)
		{
			pInstance.Hide(true);
		}
	}

	/// <summary>
	/// Keeps the player's current rank as the previous rank (nothing is kept when the fetch fails
	/// or the player has no rank).
	/// </summary>
	public static void UpdatePreviousRanks()
	{
		FetchPlayerRank((rank) =>
		{
			if (rank > 0)
			{
				PlayerPrefs.SetInt(_PreviousRankKey, rank);
			}
		});
	}

	public static void CheckPlayerRankedUpOrNot()
	{
		FetchPlayerRank((rank) =>
		{
			int previousRank = PlayerPrefs.GetInt(_PreviousRankKey, 0);
			if (rank > 0 && (previousRank <= 0 || rank < previousRank))
			{
				PlayerPrefs.SetInt(_PreviousRankKey, rank);
				UiLBProgressPopup.ShowPopup(previousRank, rank);
			}
			else
			{
				RaiseOnFetchingRankFailed();
			}
		});
	}

	/// <summary>
	/// The player's rank on the global leaderboard, 0 when the player is not on it; a failed fetch
	/// raises OnFetchingRankFailed instead of answering.
	/// </summary>
	static void FetchPlayerRank(Action<int> inOnRank)
	{
		if (UserData.pPlayer == null)
		{
			RaiseOnFetchingRankFailed();
			return;
		}

		string playerId = UserData.pPlayer.playerId;
		GSGlobalLeaderboard.GetGlobalLeaderboard(GetEntryCount(), (entries) =>
		{
			LeagueLeaderboardEntry entry = entries != null ? entries.Find(e => e.playerId == playerId) : null;
			inOnRank(entry != null ? entry.rank : 0);
		}, RaiseOnFetchingRankFailed);
	}

	static int GetEntryCount()
	{
		int count = 50;
		if (GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.common != null &&
			GSConfiguration.mCatalog.common.ContainsKey("max_global_leaderboard_players"))
		{
			int.TryParse(GSConfiguration.mCatalog.common["max_global_leaderboard_players"].attribute, out count);
		}
		return count;
	}

	static void RaiseOnFetchingRankFailed()
	{
		if (OnFetchingRankFailed != null)
		{
			OnFetchingRankFailed();
		}
	}

	private static void OnLeaderboardLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		UiLoadingCursor.Show(false);
		if (inEvent == ResourceEvent.COMPLETE)
		{
			UiLeaderboard leaderboard = Utilities.Instantiate<UiLeaderboard>(inObject, "Panel - Leaderboard", Singleton<GuiManager>.Instance._StatePanels);
			leaderboard.Show(true);
		}
		else if (inEvent == ResourceEvent.ERROR)
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("fail_to_load");
		}
	}
	#endregion

	#region Panel
	protected override void Awake()
	{
		base.Awake();
		if (pInstance == null)
		{
			pInstance = this;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (pInstance == this)
		{
			pInstance = null;
		}
	}

	protected override void OnShown()
	{
		base.OnShown();
		UiLoadingCursor.Show(true);
		GSGlobalLeaderboard.GetGlobalLeaderboard(GetEntryCount(), OnLeaderboardFetched, OnLeaderboardFailed);
	}

	private void OnLeaderboardFetched(List<LeagueLeaderboardEntry> inEntries)
	{
		UiLoadingCursor.Show(false);
		if (this == null)
		{
			return;
		}

		for (int i = 0; i < mItems.Count; i++)
		{
			Destroy(mItems[i].gameObject);
		}
		mItems.Clear();

		if (_ItemTemplate == null || _Grid == null)
		{
			return;
		}

		for (int i = 0; i < inEntries.Count; i++)
		{
			UiLeaderboardItem item = Utilities.Instantiate<UiLeaderboardItem>(_ItemTemplate.gameObject, "LBItem-" + i, _Grid.transform);
			item.gameObject.SetActive(true);
			item.SetUpLBItems(inEntries[i].rank + ". " + inEntries[i].playerName, inEntries[i].score);
			mItems.Add(item);
		}
		_Grid.Reposition();
	}

	private void OnLeaderboardFailed()
	{
		UiLoadingCursor.Show(false);
	}
	#endregion
}
