/*
 * Singleton NGUI panel that draws the knockout bracket: quarter-final, semi-final and final
 * columns of KOStageMatchUI slots, prize and bet labels, trophy art and a looping search sound.
 * The tournament manager drives it. It calls SetArenaData and UpdateTree after loading,
 * OnStageMatchesAdded for each created match, and Show and Hide around play, and the panel reports
 * back through OnLocalMatchAnimDone and OnClosingTournamentTree. Ended-match notifications decide
 * whether the player may leave without confirmation and whether the winner animation plays. A
 * UICenterOnChild on the grid centres the view on the column for the local player's current stage,
 * and ResetStageTree returns everything to the first-round waiting state for a new run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Gameplay.KOTournament;
using SelneRa.UI;

public class UIKOTournamentTree : GuiSingleton<UIKOTournamentTree> 
{
    /// <summary>
    /// Raised at the end of ExitTournament; the manager uses it to deinitialise and go back to
    /// tournament selection.
    /// </summary>
    public System.Action OnClosingTournamentTree;
    /// <summary>
    /// Raised from OnCentered with the stage whose column ended up centred after UpdateCenterItem.
    /// </summary>
    public System.Action<TournamentStages> OnCenterItemUpdated;
    /// <summary>
    /// Raised when a ready animation finishes for a slot that holds the local player.
    /// </summary>
    public System.Action OnLocalMatchAnimDone;

    /// <summary>
    /// Static event, raised after the bracket has been reset from the new-match button.
    /// </summary>
    public static System.Action OnNewMatchClicked;

    public bool _ShowBack = true;

    public Color _MedalWinColor = Color.white;
    public Color _WinTextColor = Color.yellow;

    public List<KOStageMatchUI> _KOTournamentStageInfo;
    public UIGrid _TreeGrid;
    public Texture _DefaultTexture;
    public UIButton _PlayAgain;
    public BoxCollider _ScrollViewCollider;
    public UIScrollView _ScrollView;
    public UILabel _RewardAmountFinal;
    public UILabel _WinnerRewardAmount;
    public UILabel _PreRunnersRewardAmount;
    public UILabel _PlayerBetAmount;
    public UILabel _OpponetBetAmount;
    public UILabel _FinalRunnersUpRewardAmount;
    public UILabel _LeaguenameFinal;
    public UILabel _LeagueNameTop;
    public UIWidget _QuarterFinalSet;
    public UIWidget _SemiFinalSet;
    public UIWidget _FinalSet;
	public GameObject _PlayerBG;
	public GameObject _MacthMakeingArrow;
    public CGWidget _MedalInfoR;
    public CGWidget _MedalInfoL;
    public CGWidget _PostMatchKitty;
    public CGWidget _PreMatchKitty;

    public float _CenterItemUpdateDelay = 0.4f;
    public float _FinalMatchStartDelay = 0.75f;
    public float _MatchStartDelay = 0.75f;

    [HideInInspector]
    public int _Index = 1;

    public GameObject _SearchAnim;

    public GameObject _WinnerAnim;
    
    public GameObject _TopObject;
    public UITexture _TournamentTrophy;
    public UITexture _TopTrophy;

    public bool _PlayerLost;
    public bool _TournamentFinalMatchEnded;

    /// <summary>
    /// Set once the local player has lost or has won the final; it lets the back button exit
    /// without the confirmation popup and without the streak reset.
    /// </summary>
    bool mCanPlayerExitTournament;
    /// <summary>
    /// True while the exit confirmation popup is open, so that OnHidden can close it.
    /// </summary>
    bool mIsExitPopupOn;
    UICenterOnChild mCenterOn;
    /// <summary>
    /// Makes OnCentered react only to centring started by UpdateCenterItem, not to manual drags.
    /// </summary>
    bool mIsCenterOnCalled = false;
    bool mHasQuaterFinal = false;
    KOTournamentStageMatch mStageMatch;
    /// <summary>
    /// Becomes true on the first ended match seen; until then the Stage_Win sound is held back.
    /// </summary>
    bool mFirstMatchPlayed = false;

    AudioSource mVSLoop;
    KOTournamentPlayer mLocalPlayer;
    /// <summary>
    /// The expected arena player count and the number of found animations so far; the search loop
    /// stops when they meet.
    /// </summary>
    int mPlayerToJoinCount;
    int mPlayersJoined;

    protected override void Awake()
    {
        mCenterOn = _TreeGrid.GetComponent<UICenterOnChild>();
        PlayerManager.OnPlayerInstantiatedInNetwork += OnPlayerInstantiateInNetwork;
        mCenterOn.onFinished += OnCentered;
        // The trophy path depends on the static tournament, so _Tournament must be set before this
        // panel wakes.
        SelneRa.ResourceManager.Load("tournamentsettings/" + RealTimeTournamentManager._Tournament._TournamentID, OnTrophyTextureLoaded);
    }

    public override void Update()
    {
        base.Update();
        // Shows the top object only while the large trophy widget is not visible.
        _TopObject.SetActive(!_TournamentTrophy.isVisible);
    }
    void OnTrophyTextureLoaded(SelneRa.ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            // The same loaded texture feeds both trophy widgets.
            _TournamentTrophy.mainTexture = inObject as Texture;
            _TopTrophy.mainTexture = inObject as Texture;
        }
        else if (inEvent == SelneRa.ResourceEvent.ERROR)
        {
            Debug.LogError("Error loading Texture :" + inURL);
        }
    }

    void OnPlayerInstantiateInNetwork(Player player)
    {
        if (player.IsLocal)
            mLocalPlayer = player as KOTournamentPlayer;
    }

    void OnCentered()
    {
        if (mIsCenterOnCalled && OnCenterItemUpdated != null)
        {
            mIsCenterOnCalled = false;
            // Any centred object that is neither the quarter-final nor the semi-final set is
            // treated as the final.
            TournamentStages stage = TournamentStages.Final;
            if (mCenterOn.centeredObject == _QuarterFinalSet.transform.gameObject)
            {
                stage = TournamentStages.QuarterFinal;
            }
            else if (mCenterOn.centeredObject == _SemiFinalSet.transform.gameObject)
            {
                stage = TournamentStages.SemiFinal;
            }
                
            
            OnCenterItemUpdated(stage);
        }
    }

    public void HandleOnBackClicked()
    {
        if (mCanPlayerExitTournament)
            ExitTournament();
        else
        {
            // Yes runs ExitTournament; No only dismisses the popup.
            GuiManager.Instance.Popup.ShowPanel(Localization.Get("exit_tournament"),
                                                    Localization.Get("yes"), ExitTournament,
                                                    Localization.Get("no"), null,
                                                    true, false, true, null, false, Localization.Get("exit_tournament_title"));
            mIsExitPopupOn = true;
        }
    }

    void ExitTournament()
    {
        Hide(true);
        // Releases each remote player's avatar picture according to where it came from; the local
        // player's picture is kept.
        foreach (var player in PlayerManager.Players)
        {
            KOTournamentPlayer player1 = player as KOTournamentPlayer;
            if (player1 != null && !player1.IsLocal)
            {
                if (player1.PicSource == PicSource.AvPhotoManager)
                    GameObject.Destroy(player1.pAvatarPicture);
                else if (player1.PicSource == PicSource.FriendManager)
                {
                    FriendManager.UnloadFriendPic(player1.UserID);
                }
                else if (player1.PicSource == PicSource.ResourceManager)
                {
                    SelneRa.ResourceManager.Unload(UIProfilePictureBase.Facebook.GetQuery(player1.UserID, UIProfilePictureBase.Facebook.PictureType.normal), true, true);
                }
            }
        }
		
	
        // Leaving while still in contention counts as a broken streak.
        if (!mCanPlayerExitTournament)
            UserData.UpdateStreakFor("KOTournament", false, true);

        if (OnClosingTournamentTree != null)
            OnClosingTournamentTree();

        mIsExitPopupOn = false;
    }

    public void SetButtonStatus(bool inStatus)
    {
        if(_BackButton != null)
            _BackButton.gameObject.SetActive(inStatus);
    }

    public void UpdateTree(bool hasQuarterFinal)
    {
        mHasQuaterFinal = hasQuarterFinal;
        _QuarterFinalSet.gameObject.SetActive(hasQuarterFinal);
        AddPlayerSearchAnims();
    }

    public void OnStageMatchesAdded(KOTournamentStageMatch match)
    {
        for (int i = 0; i < _KOTournamentStageInfo.Count; i++)
        {
            // Only the first slot matching both stage and group receives the match; the status
            // subscription below is added even when no slot matches.
            if (match.pStage == _KOTournamentStageInfo[i].Stage && match.pGroupId == _KOTournamentStageInfo[i]._Group)
            {
                _KOTournamentStageInfo[i].OnStageMatchAdded(match);
                break;
            }
        }
        match.OnMatchStatusChanged += OnMatchStatusChanged;
    }

    void OnMatchStatusChanged(CGMatch match)
    {
        try
        {
            // Every status other than Ended is ignored.
            if (match.GetStatus() == CGMatch.Status.Ended)
            {
                bool isLocalPlayerMatch = false;
                mStageMatch = match as KOTournamentStageMatch;
                KOTournamentPlayer player = CGPhotonPlayer.LocalPlayer as KOTournamentPlayer;
                // The match belongs to the local player when their current stage and group equal
                // the match's.
                if (player.pCurrentStage == mStageMatch.pStage && player.pGroupId == mStageMatch.pGroupId)
                    isLocalPlayerMatch = true;

                if (isLocalPlayerMatch)
                {
                    if (match.GetWinner().IsLocal)
                    {
                        // Winning an earlier round changes nothing here; only a final win shows
                        // the winner animation and unlocks free exit.
                        if (mStageMatch.pStage == TournamentStages.Final)
                        {
                            _WinnerAnim.SetActive(true);

                            mCanPlayerExitTournament = true;
						}
                    }
                    else
                    {
                        _WinnerAnim.SetActive(false);
                        mCanPlayerExitTournament = true;
                    }
                }
                // Set for any ended match, whether it is the local player's or not.
                mFirstMatchPlayed = true;
            }
        }
        catch (Exception)
        {

        }
    }

    public override void Show(bool animate = true)
    {
        mIsCenterOnCalled = false;
        base.Show(animate);
        _ScrollView.onDragStarted += OnScrollDragStarted;
        // Centring is animated only when the player has not lost.
        StartCoroutine(UpdateCenterItem(!_PlayerLost));
        GuiSingleton<UiBottomBar>.Instance.Hide(true);

        // After the final, the pre-match kitty is swapped for the post-match one and the runner-up
        // amount is revealed.
        if (CGMatch.pCurrentMatch != null && _TournamentFinalMatchEnded)
        {
            _PreMatchKitty.gameObject.SetActive(false);
            _PostMatchKitty.gameObject.SetActive(true);
            _FinalRunnersUpRewardAmount.enabled = true;
        }

        // The searching-for-opponent loop starts only before any ended match has been recorded.
        if(mStageMatch==null)
        mVSLoop = AudioController.PlaySFX("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01", true, "SFX", 1, 1, 0);
    }

    protected override void OnHidden()
    {
        base.OnHidden();
        _ScrollView.onDragStarted -= OnScrollDragStarted;
        // Clearing this flag makes the next Show use the pre-match layout.
        _TournamentFinalMatchEnded = false;
        if (mIsExitPopupOn)
        {
            GuiManager.Instance.popupPanel.Hide(true);
            mIsExitPopupOn = false;
        }
        if (AudioController.IsPlayingSound("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01"))
            AudioController.Stop("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01");
    }
    
    public void SetArenaData(CGMatchArenaSettings.CGMatchAreana arena)
    {
        SetBetAmount(arena._BetAmount);
        SetRewardAmount(arena._WinnerAmount);
        _FinalRunnersUpRewardAmount.text = Utilities.GetNumInUSFormat(arena._RunnerUpAmount);
        _PreRunnersRewardAmount.text = Utilities.GetNumInUSFormat(arena._RunnerUpAmount);
        _LeaguenameFinal.text = arena._Name;
        _LeagueNameTop.text = arena._Name;
        // The back button stays hidden until a result enables it.
        SetButtonStatus(false);
        // For example, an 8-player arena stops the search loop on the eighth OnFoundAnimStarted
        // call.
        mPlayerToJoinCount = arena._PlayersCount;
    }
    
    public void SetBetAmount(int betAmount)
    {
        if(_PlayerBetAmount != null)
            _PlayerBetAmount.text = Utilities.GetNumInUSFormat(betAmount);
        if (_OpponetBetAmount != null)
            _OpponetBetAmount.text = Utilities.GetNumInUSFormat(betAmount);
    }

    public void SetRewardAmount(int inAmount)
    {
        if(_RewardAmountFinal != null)
            _RewardAmountFinal.text = Utilities.GetNumInUSFormat(inAmount);

        _WinnerRewardAmount.text = Utilities.GetNumInUSFormat(inAmount);
        
        if(_PostMatchKitty != null)
            _PostMatchKitty._Label.text = Utilities.GetNumInUSFormat(inAmount);
        if(_PreMatchKitty != null)
            _PreMatchKitty._Label.text = Utilities.GetNumInUSFormat(inAmount);
    }

    public void OnMatchReadyAnimDone(KOStageMatchUI stageMatchUi)
    {
        if (OnLocalMatchAnimDone != null && stageMatchUi != null)
        {
            // The event fires only if either slot holds the local player.
            if (stageMatchUi._Player1.pPlayer.IsLocal || stageMatchUi._Player2.pPlayer.IsLocal)
                OnLocalMatchAnimDone();
        }
    }

    public void OnNewMatchButtonClicked()
    {
        ResetStageTree();
        if (OnNewMatchClicked != null)
            OnNewMatchClicked();
    }

    public void OnCashEffectAnimStart()
    {
    }

    public void OnCashEffectAnimEnd()
    {
    }

    public void OnLocalPlayerWon()
    {
        // The cheer plays only when the last ended match seen here was won by the local player.
        if (mStageMatch != null && mStageMatch.GetWinner().IsLocal)
        {
            AudioController.PlaySFX("Crowd_Cheer_3", false, "SFX", 1, 1, 0);
        }
    }

    IEnumerator UpdateCenterItem(bool animate = true)
    {
        // The starting position lets the end of the coroutine tell whether the view actually
        // moved.
        float prevScrollViewX = _ScrollView.transform.localPosition.x;
        mIsCenterOnCalled = true;
        if (animate)
        {
            // The collider is disabled to block dragging during the delay; the delay is 0 while
            // the local player has no stage yet, otherwise _CenterItemUpdateDelay, which defaults
            // to 0.4.
            _ScrollViewCollider.enabled = false;
            yield return new WaitForSeconds((mLocalPlayer == null || mLocalPlayer.pCurrentStage == TournamentStages.None) ? 0 : _CenterItemUpdateDelay);
            _ScrollViewCollider.enabled = true;
        }
        mIsCenterOnCalled = true;
        // With no stage yet, the view centres on the first round: quarter-finals if that column is
        // active, otherwise semi-finals.
        if (mLocalPlayer == null || mLocalPlayer.pCurrentStage == TournamentStages.None)
        {
            if (_QuarterFinalSet.gameObject.activeSelf)
            {
                mCenterOn.CenterOn(_QuarterFinalSet.transform);
            }
            else
                mCenterOn.CenterOn(_SemiFinalSet.transform);
        }
        else if (mLocalPlayer.pCurrentStage == TournamentStages.QuarterFinal)
            mCenterOn.CenterOn(_QuarterFinalSet.transform);
        else if (mLocalPlayer.pCurrentStage == TournamentStages.SemiFinal)
        {
            mCenterOn.CenterOn(_SemiFinalSet.transform);
        }
        else if (mLocalPlayer.pCurrentStage == TournamentStages.Final)
            mCenterOn.CenterOn(_FinalSet.transform);

        // After 0.1s, a shift of more than 1 unit, such as moving from the quarter-final to the
        // semi-final column, plays Stage_Win, but not before the first match has ended.
        yield return new WaitForSeconds(0.1f);
        if (Mathf.Abs(_ScrollView.transform.localPosition.x - prevScrollViewX) > 1 && mFirstMatchPlayed)
        {
            AudioController.PlaySFX("Stage_Win", false, "SFX", 1, 1, 0);
        }
    }

    public void ResetStageTree()
    {
        Singleton<ChallengerMannequin>.Instance.ResetChallengers();
        _WinnerAnim.SetActive(false);
        // Every slot's player widgets and state are cleared; the first-round centring runs once
        // per slot and always targets the same column.
        foreach (var item in _KOTournamentStageInfo)
        {
            ResetPlayerWidgets(item._Player1._ParentWidget);
            ResetPlayerWidgets(item._Player2._ParentWidget);
            item.Reset();
            if (mHasQuaterFinal)
                mCenterOn.CenterOn(_QuarterFinalSet.transform);
            else
                mCenterOn.CenterOn(_SemiFinalSet.transform);
        }
        // Search animations go back onto the first-round slots, and existing ones are kept.
        AddPlayerSearchAnims();
        _Index = 1;
        mPlayersJoined = 0;
        SetButtonStatus(false);
        _PlayerLost = false;
        _PlayAgain.gameObject.SetActive(false);
        mCanPlayerExitTournament = false;
        // Restarts the searching loop unless it is already playing.
        if (!AudioController.IsPlayingSound("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01"))
            mVSLoop = AudioController.PlaySFX("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01", true, "SFX", 1, 1, 0);
    }

    void ResetPlayerWidgets(CGWidget widget)
    {
        // Each widget returns to the default texture, the localised waiting text and a stopped
        // Anim3D.
        widget._Texture.mainTexture = _DefaultTexture;
        widget._Label.text = Localization.Get("waiting");
        widget._Sprite.GetComponent<Anim3D>().Stop();
    }

    void OnScrollDragStarted()
    {
        AudioController.PlaySFX("Whoosh_Small", false, "SFX", 1, 1, 0);
    }

    void AddPlayerSearchAnims()
    {
        // Only first-round slots get search animations: quarter-finals when the bracket has them,
        // otherwise semi-finals.
        List<KOStageMatchUI> stagesToAdd = _KOTournamentStageInfo.FindAll(match => (mHasQuaterFinal ? match.Stage == TournamentStages.QuarterFinal : match.Stage == TournamentStages.SemiFinal));
        foreach (var item in stagesToAdd)
        {
            KOTreePlayerSearchAnim anim = null;
            // An animation is created only for a slot that lacks one, so repeated calls add no
            // duplicates; each name joins "SearchAnim", the stage, the group and the slot label.
            if (item._Player1._SearchAnim == null)
            {
                anim = Utilities.Instantiate<KOTreePlayerSearchAnim>(_SearchAnim, "SearchAnim" + item.Stage + item._Group + "Player1", item._Player1._ParentWidget.transform);
                anim.gameObject.SetActive(true);
                item._Player1._SearchAnim = anim;
            }
            if (item._Player2._SearchAnim == null)
            {
                anim = Utilities.Instantiate<KOTreePlayerSearchAnim>(_SearchAnim, "SearchAnim" + item.Stage + item._Group + "Player2", item._Player2._ParentWidget.transform);
                anim.gameObject.SetActive(true);
                item._Player2._SearchAnim = anim;
            }
        }
    }

    public void OnFoundAnimStarted()
    {
        mPlayersJoined++;
        // The loop is stopped only on an exact match with the arena player count.
        if(mPlayersJoined == mPlayerToJoinCount)
            AudioController.Stop(mVSLoop);
    }
}
