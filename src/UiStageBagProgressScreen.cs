using System.Collections;
using UnityEngine;
using SelneRa;
using SelneRa.SoccerHeroes.UI.Bag;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;

/// <summary>
/// The bag progress strip of an arena or tournament card: the tier's bag, the medals won toward
/// it (label and bar, filled in by the card) and the bag button. ShowProgressScreenFor plays the
/// progress after a match: when the bag is won (or it is the first, tutorial bag) the bag is
/// opened through UIBagController, then the player's leaderboard rank is checked.
/// </summary>
public class UiStageBagProgressScreen : MonoBehaviour
{
	public UILabel _ProgressLbl;
	public UIProgressBar _ProgressTweener;
	public UITexture _BagTexture;
	public UIButton _BagButton;
	public UISprite _MedalIcon;

	/// <summary>
	/// Seconds the progress stays on screen before the bag opens.
	/// </summary>
	public float _ShowDuration = 1f;

	private int mTier = -1;
	private int mCurrentMedals = 0;
	private GameType mGameType = GameType.OneVsOne;
	private string mBagId = string.Empty;
	private bool mShowFirstBag = false;

	public int pCurrentMedals { get { return mCurrentMedals; } }

	public void SetCurrentMedals(int inMedals, int inTier)
	{
		mCurrentMedals = inMedals;
		mTier = inTier;
	}

	public void ShowProgressScreenFor(int inTier, GameType inGameType, string inBagId, bool inShowFirstBag)
	{
		mTier = inTier;
		mGameType = inGameType;
		mBagId = inBagId;
		mShowFirstBag = inShowFirstBag;

		if (_BagTexture != null && FindObjectOfType<UIBagController>() != null)
		{
			_BagTexture.mainTexture = UIBagController.GetBagTextureFor(inBagId);
		}

		gameObject.SetActive(true);
		StartCoroutine(PlayProgress());
	}

	private IEnumerator PlayProgress()
	{
		yield return new WaitForSeconds(_ShowDuration);

		if (FindObjectOfType<UIBagController>() != null)
		{
			if (mShowFirstBag)
			{
				UIBagController.ShowBagFor("Normal", mBagId, "BagProgress");
			}
			else if (MedalSystemManager.CanRewardBagForTier(mTier, mGameType))
			{
				UIBagController.ShowTierBagForMode(mTier, mGameType);
				MedalSystemManager.ResetMedalsForMode(mTier, mGameType);
			}
		}

		UiLeaderboard.CheckPlayerRankedUpOrNot();
	}
}
