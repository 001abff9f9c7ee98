using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using SelneRa.Gameplay.Achievements;
using BRADADEX.WebService;

/// <summary>
/// The achievements screen opened from the player profile (which it hides while open): one row
/// per achievement of the catalog with the player's progress toward its next tier. An
/// achievement is claimable when its progress has reached the next tier's trigger; Claim sends
/// one claim for all of them, adds the rewards the server hands back to the player and reads the
/// progress again. On hide the profile comes back with its achievement count refreshed.
/// </summary>
public class UiAchievements : GuiPanel
{
	public UIPlayerProfile _PlayerProfile;

	public CGWidget _ItemTemplate;
	public UIGrid _Grid;
	public UIButton _ClaimButton;
	public UILabel _ClaimableCountLabel;

	private List<GameObject> mRows = new List<GameObject>();

	void Start()
	{
		Show(true);
	}

	protected override void OnShown()
	{
		base.OnShown();
		Refresh();
	}

	/// <summary>
	/// The achievements whose progress has reached their next tier's trigger.
	/// </summary>
	public static List<AchievementType> GetClaimableAchievements()
	{
		List<AchievementType> claimable = new List<AchievementType>();
		Dictionary<AchievementType, Achievement> achievements = CGAchievementManager.mAchievements;
		if (achievements == null || UserData.pPlayer == null || UserData.pPlayer.achievementProgress == null)
		{
			return claimable;
		}

		foreach (KeyValuePair<AchievementType, Achievement> pair in achievements)
		{
			AchievementProgress progress;
			if (UserData.pPlayer.achievementProgress.TryGetValue(pair.Key.ToString(), out progress) && IsClaimable(pair.Value, progress))
			{
				claimable.Add(pair.Key);
			}
		}
		return claimable;
	}

	static bool IsClaimable(Achievement inAchievement, AchievementProgress inProgress)
	{
		int nextTier = inProgress.tierIndexUnlocked + 1;
		return inAchievement.tiers != null && nextTier < inAchievement.tiers.Count &&
			inProgress.playerValue >= inAchievement.tiers[nextTier].triggerValue;
	}

	public void Refresh()
	{
		for (int i = 0; i < mRows.Count; i++)
		{
			Destroy(mRows[i]);
		}
		mRows.Clear();

		int claimableCount = GetClaimableAchievements().Count;
		if (_ClaimableCountLabel != null)
		{
			_ClaimableCountLabel.text = claimableCount.ToString();
		}
		if (_ClaimButton != null)
		{
			_ClaimButton.isEnabled = claimableCount > 0;
		}

		Dictionary<AchievementType, Achievement> achievements = CGAchievementManager.mAchievements;
		if (achievements == null || _ItemTemplate == null)
		{
			return;
		}

		GameObject parent = _Grid != null ? _Grid.gameObject : gameObject;
		foreach (KeyValuePair<AchievementType, Achievement> pair in achievements)
		{
			AchievementProgress progress = null;
			if (UserData.pPlayer != null && UserData.pPlayer.achievementProgress != null)
			{
				UserData.pPlayer.achievementProgress.TryGetValue(pair.Key.ToString(), out progress);
			}

			int value = progress != null ? progress.playerValue : 0;
			int nextTier = progress != null ? progress.tierIndexUnlocked + 1 : 0;
			string target = pair.Value.tiers != null && nextTier < pair.Value.tiers.Count ? pair.Value.tiers[nextTier].triggerValue.ToString() : "-";

			GameObject row = NGUITools.AddChild(parent, _ItemTemplate.gameObject);
			row.name = pair.Key.ToString();
			row.SetActive(true);
			mRows.Add(row);

			CGWidget widget = row.GetComponent<CGWidget>();
			if (widget != null)
			{
				widget.SetText(Localization.Get(pair.Key.ToString()) + " " + value + "/" + target, true);
			}
		}

		if (_Grid != null)
		{
			_Grid.Reposition();
		}
	}

	public void OnClaimClicked()
	{
		if (GetClaimableAchievements().Count == 0)
		{
			return;
		}

		UiLoadingCursor.Show(true);
		GSAchievementProgress.ClaimRewards(OnRewardsClaimed);
	}

	private void OnRewardsClaimed(List<AchievementClaimData> inClaimed)
	{
		if (inClaimed != null && UserData.pInstance != null)
		{
			for (int i = 0; i < inClaimed.Count; i++)
			{
				if (inClaimed[i].Rewards != null)
				{
					UserData.pInstance.AddRewards(inClaimed[i].Rewards);
				}
			}
		}

		AchievementProgress.GetAchievementProgress((success) =>
		{
			UiLoadingCursor.Show(false);
			if (this != null)
			{
				Refresh();
			}
		});
	}

	public void OnCloseClicked()
	{
		Hide(true);
	}

	protected override void OnHidden()
	{
		base.OnHidden();
		if (_PlayerProfile != null)
		{
			_PlayerProfile.gameObject.SetActive(true);
			_PlayerProfile.RefreshAchievementNotificationCount();
		}
		Destroy(gameObject);
	}
}
