using System;
using SelneRa;
using UnityEngine;

/// <summary>
/// The popup that shows what a watched video (or another free reward) gives: one slot per reward
/// with its icon and amount, and a message. Collecting hides it and calls the collect callback
/// once; the caller grants the rewards there.
/// </summary>
public class VideoAdRewardPopup : GuiPanel
{
	[Serializable]
	public class VideoAdRewards
	{
		public VideoRewardTypes _RewardType;
		public int _RewardAmout;
	}

	public UILabel _MessageLabel;

	/// <summary>
	/// The reward slots: icon and amount; slots beyond the rewards shown are hidden.
	/// </summary>
	public UISprite[] _RewardIcons;
	public UILabel[] _RewardAmountLabels;

	/// <summary>
	/// Icon sprite name of a reward: this prefix and the reward type in lower case.
	/// </summary>
	public string _IconPrefix = "icon_";

	private Action mOnCollect;
	private VideoAdRewards[] mRewards = new VideoAdRewards[0];

	public void ShowRewardPopup(VideoRewardTypes inRewardType, int inRewardAmount, string inMessage, Action inOnCollect)
	{
		VideoAdRewards reward = new VideoAdRewards();
		reward._RewardType = inRewardType;
		reward._RewardAmout = inRewardAmount;
		ShowRewardPopup(new VideoAdRewards[] { reward }, inMessage, inOnCollect);
	}

	public void ShowRewardPopup(VideoAdRewards[] inRewards, string inMessage, Action inOnCollect)
	{
		mRewards = inRewards ?? new VideoAdRewards[0];
		mOnCollect = inOnCollect;

		if (_MessageLabel != null)
		{
			_MessageLabel.text = inMessage;
		}

		int slots = Mathf.Max(_RewardIcons != null ? _RewardIcons.Length : 0, _RewardAmountLabels != null ? _RewardAmountLabels.Length : 0);
		for (int i = 0; i < slots; i++)
		{
			VideoAdRewards reward = i < mRewards.Length ? mRewards[i] : null;
			if (_RewardIcons != null && i < _RewardIcons.Length && _RewardIcons[i] != null)
			{
				_RewardIcons[i].gameObject.SetActive(reward != null);
				if (reward != null)
				{
					_RewardIcons[i].spriteName = _IconPrefix + reward._RewardType.ToString().ToLower();
				}
			}
			if (_RewardAmountLabels != null && i < _RewardAmountLabels.Length && _RewardAmountLabels[i] != null)
			{
				_RewardAmountLabels[i].gameObject.SetActive(reward != null);
				if (reward != null)
				{
					_RewardAmountLabels[i].text = reward._RewardAmout.ToString();
				}
			}
		}

		Show(true);
	}

	/// <summary>
	/// The collect button: hides the popup and calls the collect callback (once).
	/// </summary>
	public void OnCollectClicked()
	{
		Action onCollect = mOnCollect;
		mOnCollect = null;
		Hide(true);
		if (onCollect != null)
		{
			onCollect();
		}
	}
}
