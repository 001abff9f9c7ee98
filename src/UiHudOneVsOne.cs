using System;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;

/// <summary>
/// The HUD of a real-time match: time left, the players ordered by score (or the score to beat
/// of a friend's challenge), the exit button and the power-up panel; "time's up" at the end.
/// </summary>
public class UiHudOneVsOne : GuiSingleton<UiHudOneVsOne>
{
	/// <summary>
	/// The friend whose challenge is played (score to beat), when a challenge is played.
	/// </summary>
	[Serializable]
	public class ChallengerInfo
	{
		public string _Name;
		public string _UUID;
		public string _Country;
		public int _ScoreToBeat;
		public CGChallengeData.ChallengeState _ChallengeState;
	}

	/// <summary>
	/// Set before a challenge match; shown while the HUD is up.
	/// </summary>
	public static ChallengerInfo mChallengerInfo;

	/// <summary>
	/// Called when the player leaves the match with the exit button.
	/// </summary>
	public static Action OnExitGameButtonCallback;

	/// <summary>
	/// Raised when "time's up" has been shown.
	/// </summary>
	public Action OnTimesUpShown;

	public UILabel _TimeLabel;

	/// <summary>
	/// Name and score of each player, leader first.
	/// </summary>
	public UILabel[] _PlayerNames = new UILabel[0];
	public UILabel[] _PlayerScores = new UILabel[0];

	public GameObject _ChallengerGroup;
	public UILabel _ChallengerName;
	public UILabel _ScoreToBeat;

	public GameObject _PowerupPanel;
	public GameObject _TimesUp;
	public float _TimesUpDuration = 2f;

	KOTournamentStageMatch mMatch;

	public static void ShowHud(KOTournamentStageMatch match)
	{
		UiHudOneVsOne hud = Instance;
		if (hud == null)
		{
			Debug.LogWarning("UiHudOneVsOne: no HUD in the scene");
			return;
		}
		hud.Bind(match);
		hud.Show(true);
	}

	public static void HideHud()
	{
		UiHudOneVsOne hud = Instance;
		if (hud == null)
		{
			return;
		}
		hud.Bind(null);
		hud.Hide(true);
	}

	public void HidePowerupPanel()
	{
		if (_PowerupPanel != null)
		{
			_PowerupPanel.SetActive(false);
		}
	}

	/// <summary>
	/// The results are about to be shown: the clock stops and the power-ups go.
	/// </summary>
	public void OnShowingMatchResults()
	{
		HidePowerupPanel();
		if (_TimeLabel != null)
		{
			_TimeLabel.text = FormatTime(0);
		}
	}

	public void ShowTimesUp()
	{
		if (_TimesUp != null)
		{
			_TimesUp.SetActive(true);
		}
		StartCoroutine(WaitAndRaiseTimesUpShown());
	}

	/// <summary>
	/// The exit button.
	/// </summary>
	public void OnClickExit()
	{
		if (OnExitGameButtonCallback != null)
		{
			OnExitGameButtonCallback();
		}
	}

	public override void Update()
	{
		base.Update();
		if (mMatch != null && _TimeLabel != null)
		{
			_TimeLabel.text = FormatTime(mMatch.GetRemainingTime());
		}
	}

	System.Collections.IEnumerator WaitAndRaiseTimesUpShown()
	{
		yield return new WaitForSeconds(_TimesUpDuration);
		if (_TimesUp != null)
		{
			_TimesUp.SetActive(false);
		}
		if (OnTimesUpShown != null)
		{
			OnTimesUpShown();
		}
	}

	void Bind(KOTournamentStageMatch match)
	{
		if (mMatch != null)
		{
			mMatch.OnLeadingPlayerScoreChange -= OnLeadingPlayerScoreChange;
		}
		mMatch = match;
		if (mMatch == null)
		{
			return;
		}
		mMatch.OnLeadingPlayerScoreChange += OnLeadingPlayerScoreChange;

		if (_PowerupPanel != null)
		{
			_PowerupPanel.SetActive(true);
		}
		if (_TimesUp != null)
		{
			_TimesUp.SetActive(false);
		}
		if (_ChallengerGroup != null)
		{
			_ChallengerGroup.SetActive(mChallengerInfo != null);
		}
		if (mChallengerInfo != null)
		{
			if (_ChallengerName != null)
			{
				_ChallengerName.text = mChallengerInfo._Name;
			}
			if (_ScoreToBeat != null)
			{
				_ScoreToBeat.text = mChallengerInfo._ScoreToBeat.ToString();
			}
		}

		Dictionary<KOTournamentPlayer, int> scores = new Dictionary<KOTournamentPlayer, int>();
		foreach (KOTournamentPlayer player in mMatch.GetPlayersInMatch<KOTournamentPlayer>())
		{
			if (player != null && !scores.ContainsKey(player))
			{
				scores.Add(player, player.Score);
			}
		}
		OnLeadingPlayerScoreChange(scores);
	}

	/// <summary>
	/// Players in the order of the scores (leader first).
	/// </summary>
	void OnLeadingPlayerScoreChange(Dictionary<KOTournamentPlayer, int> scores)
	{
		int i = 0;
		foreach (KeyValuePair<KOTournamentPlayer, int> entry in scores)
		{
			if (i < _PlayerNames.Length && _PlayerNames[i] != null)
			{
				_PlayerNames[i].text = entry.Key.Name;
			}
			if (i < _PlayerScores.Length && _PlayerScores[i] != null)
			{
				_PlayerScores[i].text = entry.Key.Score.ToString();
			}
			i++;
		}
	}

	static string FormatTime(double seconds)
	{
		int total = Mathf.CeilToInt((float)Math.Max(0, seconds));
		return (total / 60).ToString("0") + ":" + (total % 60).ToString("00");
	}

	protected override void OnDestroy()
	{
		Bind(null);
		base.OnDestroy();
	}
}
