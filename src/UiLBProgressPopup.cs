using System;
using UnityEngine;
using SelneRa;

/// <summary>
/// Popup telling the player how their global leaderboard rank moved (from the previous rank to
/// the new one). OnHiding is raised when it goes away, or at once when it cannot be loaded, so
/// the screens waiting on it go on.
/// </summary>
public class UiLBProgressPopup : GuiPanel
{
	public const string _AssetPath = "leaderboard/Panel - LBProgress";

	public static event Action OnHiding;

	public UILabel _PreviousRankLabel;
	public UILabel _CurrentRankLabel;

	private int mPreviousRank;
	private int mCurrentRank;

	public static void ShowPopup(int inPreviousRank, int inCurrentRank)
	{
		ResourceManager.Load(_AssetPath, OnPopupLoaded, ResourceManager.ResourceType.Object, new int[] { inPreviousRank, inCurrentRank });
	}

	private static void OnPopupLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			int[] ranks = (int[])inUserData;
			UiLBProgressPopup popup = Utilities.Instantiate<UiLBProgressPopup>(inObject, "Panel - LBProgress", Singleton<GuiManager>.Instance._Root.transform);
			popup.SetRanks(ranks[0], ranks[1]);
			popup.Show(true);
		}
		else
		{
			RaiseOnHiding();
		}
	}

	public void SetRanks(int inPreviousRank, int inCurrentRank)
	{
		mPreviousRank = inPreviousRank;
		mCurrentRank = inCurrentRank;

		if (_PreviousRankLabel != null)
		{
			_PreviousRankLabel.text = mPreviousRank > 0 ? "#" + mPreviousRank : "-";
		}
		if (_CurrentRankLabel != null)
		{
			_CurrentRankLabel.text = "#" + mCurrentRank;
		}
	}

	public void OnCloseClicked()
	{
		Hide(true);
	}

	protected override void OnHidden()
	{
		base.OnHidden();
		RaiseOnHiding();
		Destroy(gameObject);
	}

	private static void RaiseOnHiding()
	{
		if (OnHiding != null)
		{
			OnHiding();
		}
	}
}
