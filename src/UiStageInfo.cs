/*
 * Fills one stage card in the stage selection list from arena settings: fee, play time, medals
 * gained or lost for the current game type, button colours, rewards and icon. The layout follows
 * KOTournamentManager's current game type. Tournament modes show winner and runner-up rewards, and
 * play-with-friends hides a group of elements and centres the clock. The bag section shows the
 * medals won against those needed for a tier. When the unlock shake animation ends, the card drops
 * its lock visual and, after a short delay, asks UiStageSelection to check for further unlock
 * animations.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SelneRa;
using SelneRa.SoccerHeroes.UI.Bag;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;

public class UiStageInfo : CGWidget
{
    public UILabel _Reward;
    public UILabel _TournamentReward, _RunnerUpReward;
    public UILabel _Fee;
    public UILabel _Time;
    public UILabel _PlayerMultValue;

    public List<GameObject> _DisableGroup = new List<GameObject>();

    public UILabel _Win, _Loss;
    public UILabel _MedalsRequired;
    public UILabel _BagToolTipText;

    public UITable _ContentTable;
    public UIWidget _Clock;

    [HideInInspector]
    public int _Id = -1;
	public Anim3D _Anim;
    public UIButton _Button;
    public BoxCollider _Blocker;

    public GameObject _DisableDummy;

    public GameObject _LockedState;
    public Transform _MainContainer;

    public GameObject _ComingSoon;
    public UiStageBagProgressScreen _BagProgressTemplate;

    public GameObject _SingleRewardGroup;
    public GameObject _TournamentRewardGroup;

    public Anim3D _TierUnlockAnimation;

    private Vector3 mClockStartPos;

    public void SetStageInfo(CGMatchArenaSettings.CGMatchAreana stage)
    {
        // Clicks on the blocking dummy play the locked sound only when PlayLockedTierSFX finds the
        // tier locked.
        UIEventListener.Get(_DisableDummy).onClick += (GameObject go) =>
        {
            PlayLockedTierSFX();
        };
            
        // Feed data
        _Fee.text = Utilities.GetNumInUSFormat(stage._BetAmount);
        _Time.text = stage._PlayDuration.ToString();
        _Win.text = MedalSystemManager.GetAmountOnWinForMode(KOTournamentManager.CurrentGameType, stage._Id).ToString();
        // The loss amount gets a leading minus sign; a loss of 5 reads "-5".
        _Loss.text = "-" + MedalSystemManager.GetAmountOnLoseForMode(KOTournamentManager.CurrentGameType, stage._Id).ToString();
        _Button.defaultColor = stage._NormalColor;
        _Button.hover = stage._HoverColor;
        _Button.pressed = stage._PressedColor;
        _Sprite.color = stage._NormalColor;
        SetRewardData(stage._WinnerAmount, stage._RunnerUpAmount);
        
		SetTextureFromBundle(stage._IconPath);
        HandlePlayWithFriends(KOTournamentManager.CurrentGameType == GameType.WithFriends);
        gameObject.SetActive(true);
    }

    public void SetOnlinePlayers(CGMatchArenaSettings.CGMatchAreana stage)
    {
        // Random.Range with int bounds excludes the maximum, so min 50 and max 100 give 50 to 99;
        // unavailable stages always show "0".
        _PlayerMultValue.text = stage._IsAvailableToPlay ? Random.Range(stage._MinOnlinePlayers, stage._MaxOnlinePlayers).ToString() : "0";
    }

    public override void Awake()
    {
        base.Awake();
        // Keeps the clock's authored position, which HandlePlayWithFriends later restores or
        // centres from.
        mClockStartPos = _Clock.transform.localPosition;
    }

    public void SetUnlockMedals(int inCount)
    {
        if(_MedalsRequired != null)
        {
            _MedalsRequired.text = Localization.Get("win") + " " + inCount.ToString();
        }
    }

    public void ShowBagProgress(int inTier, GameType inGameType, string inBagId , bool showFirstBag = false)
    {
        _BagProgressTemplate.ShowProgressScreenFor(inTier, inGameType, inBagId, showFirstBag);
    }

    public void SetBagProgress(int inTier)
    {
        // Medals won so far for this tier in the current state are clamped to the required amount,
        // so 7 won with 5 needed shows "5/5" and a full bar.
        int currentMedal = MedalSystemManager.GetAmountWonForState(BullyFSM.pInstance.current.name, inTier);
        int medalNeeded = MedalSystemManager.GetRequiredAmountToUnlockBagForTier(inTier, KOTournamentManager.CurrentGameType);
        //Prevent overdraw
        currentMedal = currentMedal > medalNeeded ? medalNeeded : currentMedal;
        
        _BagProgressTemplate._ProgressLbl.text = currentMedal.ToString() + "/" + medalNeeded.ToString();
        SetBagTexture(inTier);

        // A required amount of zero would divide by zero, so the bar is set empty instead.
        if (medalNeeded > 0)
        {
            _BagProgressTemplate._ProgressTweener.value = (float)currentMedal/(float)medalNeeded;
        }
        else
        {
            _BagProgressTemplate._ProgressTweener.value = 0;
        }

        _BagProgressTemplate.SetCurrentMedals(currentMedal, inTier);

        // The tooltip shows the medals still missing, which the clamp above keeps at zero or more.
        _BagToolTipText.text = string.Format(Localization.Get("win_to_unlock_bag"), medalNeeded - currentMedal);
    }

    public void SetBagTexture(int inTier)
    {
        // Play-with-friends has no tier bag, so the bag texture is left unchanged in that mode.
        if(KOTournamentManager.CurrentGameType != GameType.WithFriends)
        {
            string bagCollectionId = null;
            bagCollectionId = UserData.pInstance.GetTierBagForMode(inTier, KOTournamentManager.CurrentGameType).ID;
            _BagProgressTemplate._BagTexture.mainTexture = UIBagController.GetBagTextureFor(bagCollectionId);
        }
    }

    public void PlayLockedTierSFX()
    {
        if (_LockedState.activeInHierarchy)
        {
            // The sound plays only when the card is at full vertical scale or larger, so a card
            // scaled below 1 stays silent.
            if (this.transform.localScale.y >= 1)
            {
                AudioController.PlaySFX("Stage_Locked");
            }
        }
    }

    public void PlayTierUnlockedAnimation()
    {
        if (_TierUnlockAnimation != null)
        {
            _TierUnlockAnimation.Play("Shake");
        }
    }

    /// <summary>
    /// Hides the lock once the unlock animation ends, then waits 0.4 seconds before asking
    /// UiStageSelection for the next unlock animation.
    /// </summary>
    public void OnTierAnimationDone(Anim3D inAnim, string inName)
    {
        _LockedState.gameObject.SetActive(false);
        StartCoroutine(TriggerCheckForTierAnimations());
    }

    private IEnumerator TriggerCheckForTierAnimations()
    {
        yield return new WaitForSeconds(0.4f);
        UiStageSelection.Instance.CheckForTierUnlockAnimations();
    }

    private void HandlePlayWithFriends(bool isPlayWithFriends)
    {
        // Play-with-friends hides every object in _DisableGroup; every other mode shows them
        // again.
        foreach(GameObject obj in _DisableGroup)
        {
            obj.SetActive(!isPlayWithFriends);
        }

        // Asks the table to lay out its children again, since hiding or showing entries changes
        // the layout.
        _ContentTable.repositionNow = true;

        if(isPlayWithFriends)
        {
            // Centres the clock horizontally, keeping its original height and setting depth to 0.
            _Clock.transform.localPosition = new Vector3(0, mClockStartPos.y, 0 );
        }
        else
        {
            _Clock.transform.localPosition = mClockStartPos;
        }
    }

    private void SetRewardData(int winnerAmout, int runnerUpAmount)
    {
        // Two- and three-round tournaments fill the winner and runner-up labels, and every other
        // mode fills the single reward label.
        if(KOTournamentManager.CurrentGameType == GameType.ThreeRounds || KOTournamentManager.CurrentGameType == GameType.TwoRounds)
        {
            _TournamentReward.text = Utilities.GetNumInUSFormat(winnerAmout);
            _RunnerUpReward.text = Utilities.GetNumInUSFormat(runnerUpAmount);
        }
        else
        {
            _Reward.text = Utilities.GetNumInUSFormat(winnerAmout);
        }

        // Exactly one of the two reward groups is active, chosen by the same tournament test as
        // above.
        _SingleRewardGroup.SetActive(KOTournamentManager.CurrentGameType != GameType.ThreeRounds && (KOTournamentManager.CurrentGameType != GameType.TwoRounds));
        _TournamentRewardGroup.SetActive(KOTournamentManager.CurrentGameType == GameType.ThreeRounds || KOTournamentManager.CurrentGameType == GameType.TwoRounds);
    }
}
