/*
 * One row of a challenge list. Init reads a CGChallengeData and picks one of five displays:
 * rejected (refund text and Okay), complete (Result), expired (expired text and Okay), active
 * (Reply, or Nudge for the owner, with a countdown), or awaiting response when there is no data or
 * no ID. It also sets the prize text, avatar and flag; host-owned challenges use HostSystem assets
 * and can start a reply tutorial. Two repeating invokes tick the expiry countdown and the nudge
 * cooldown once a second, and Reset cancels both. Deletion and nudge results are reported through
 * the two Action fields set by whoever creates the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using SelneRa.UI;
using SelneRa.Facebook;
using UnityEngine;

public partial class UiChallengeItem : MonoBehaviour	
{
	public GameObject _ChallengeContainer;
	public UILabel _ChallengeText;

	public UILabel _ExpiryTimeText;
	public UILabel _PrizeText;
	public UILabel _RefundText;
	public UIProfilePicture2D _ProfilePic;
	public UITexture _CountryIcon;	
	public UISprite _ResultsBG;
    public GameObject _WidgetDetails;
    public UILabel _AwaitingResponse;
    public UIButton _ReplyBtn;
    public UIButton _ResultBtn;
    public UIButton _NudgeBtn;
    public UILabel _NudgeText;

    public UIButton _OkayBtn;

	/// <summary>
	/// Set only by Init, and it may be null there.
	/// </summary>
	private CGChallengeData mChallengeData;

	/// <summary>
	/// Raised by OnChallengeDelete, both after a successful server delete and from the result
	/// panel, and cleared in OnDestroy.
	/// </summary>
	public Action<UiChallengeItem> OnChallengeItemDeleted = null;
	/// <summary>
	/// Raised after a nudge updates the saved buzz expiry time.
	/// </summary>
	public Action<CGChallengeData> OnChallengeUpdated = null;
	
	public CGChallengeData pChallengeData {get{return mChallengeData;}}

	/// <summary>
	/// Init first resets widgets to defaults so a reused row drops its previous state. The branch
	/// order matters: rejection is tested before completion, and completion before expiry, so a
	/// rejected challenge that has also expired still shows the refund.
	/// </summary>
	public void Init(CGChallengeData challengeData)
	{
		gameObject.SetActive(true);
		mChallengeData = challengeData;
	    string uuid = string.Empty;
		_PrizeText.gameObject.SetActive(true);
		_RefundText.gameObject.SetActive(false);
		_ChallengeText.gameObject.SetActive(true);

	    ShowAwaitingResponse(false);

        ContainerStatus(true);

        if(mChallengeData!= null && mChallengeData.State == CGChallengeData.ChallengeState.Rejected)
		{
			_RefundText.gameObject.SetActive(true);
			_PrizeText.gameObject.SetActive(false);
			_ChallengeText.gameObject.SetActive(false);
            // The argument order is reply, result, expiry, okay, waiting.
            SetButtonStatus(false, false, false, true, false);
			// The currency used for the stake depends on the challenge; the refund is paid back in
			// the same currency, once for each rejected challenge however often Init runs for it.
			bool lRefund = !UserData.HasKey("ChallengeRefunded-" + mChallengeData.ChallengeID);
			UserData.AddData("ChallengeRefunded-" + mChallengeData.ChallengeID, 1);
			// This same test chooses soft currency (BetAmount) or medals (BetMedalAmount) for the
			// refund, for the prize text below and for the refund on delete.
			if(!PWFModeManager.CanDeductMedalsAgainstParticipant(mChallengeData.ChallengeID))
			{
				_RefundText.text = string.Format(Localization.Get("challenge_reject_text"), mChallengeData.OpponentName, mChallengeData.BetAmount);
				if (lRefund)
					PlayerIOManager.UserData.AddCurrency(CurrencyType.SoftCurrency, mChallengeData.BetAmount);
			}
			else
			{
				_RefundText.text = string.Format(Localization.Get("challenge_reject_text"), mChallengeData.OpponentName, mChallengeData.BetMedalAmount);
				if (lRefund)
					MedalSystemManager.AddOrDeductCurrentAmount(mChallengeData.BetMedalAmount, true);
			}
            // The avatar is the first receiver if the challenge has expired, otherwise the
            // challenger.
            uuid = mChallengeData.HasExpired() ? challengeData.Receivers[0]:challengeData.Challenger;		
		}
		else if(mChallengeData!= null && mChallengeData.IsComplete()) 
		{
            SetButtonStatus(false, true, false, false, false);

            _ChallengeText.text = String.Format(Localization.Get("challenge_complete_text"), mChallengeData.OpponentName);			
            uuid = mChallengeData.HasExpired() ? challengeData.Receivers[0]:challengeData.Challenger;						
		}
        else if (mChallengeData != null && mChallengeData.HasExpired())
        {
            _RefundText.gameObject.SetActive(true);
            _PrizeText.gameObject.SetActive(false);
            _ChallengeText.gameObject.SetActive(false);

            SetButtonStatus(false, false, false, true, false);

            _RefundText.text = String.Format(Localization.Get("challenge_expired"));
            uuid = challengeData.Receivers[0];
        }
		else if(mChallengeData!= null && !string.IsNullOrEmpty(mChallengeData.ChallengeID)) 
		{
            _ChallengeText.text = String.Format(Localization.Get("challenge_text"), mChallengeData.ChallengerName);			                
            // The avatar shows the other side: the first receiver when the player is the
            // challenger, otherwise the challenger.
            uuid = mChallengeData.Challenger == UserData.GetPlayerID() ? challengeData.Receivers[0]:challengeData.Challenger;

            // The owner gets the countdown plus Nudge; the other side gets Reply plus the
            // countdown.
            if (mChallengeData.ChallengeOwnerUUID == UserData.GetPlayerIDGS())
            {
                SetButtonStatus(false, false, true, false, true);
            }
            else
            {
                SetButtonStatus(true, false, true, false, false);	
            }           
		}
        else
        {
            // With no data or an empty ID, details are hidden and the awaiting label is shown,
            // while button visibility is left as it was.
            ShowAwaitingResponse(true);
        }


        if (mChallengeData != null)
        {
            if (!PWFModeManager.CanDeductMedalsAgainstParticipant(mChallengeData.ChallengeID))
            {
                _PrizeText.text = String.Format(Localization.Get("challenge_bet"), mChallengeData.RewardAmount);
            }
            else
            {
                _PrizeText.text = String.Format(Localization.Get("challenge_bet"), mChallengeData.RewardMedalAmount);
            }
        }


        if (mChallengeData != null)
        {
			// The countdown starts after one second and repeats every second for any challenge not
			// complete, including rejected or expired ones.
			if(!mChallengeData.IsComplete())
            {
                InvokeRepeating("UpdateExpiryTime", 1f,1f);               
            }
            else if(_ExpiryTimeText!=null)
            {
                _ExpiryTimeText.gameObject.SetActive(false);
            }

            // The nudge ticker runs only while the nudge cooldown is still active.
            if (!mChallengeData.IsComplete() && !mChallengeData.HasBuzzExpired())
            {
                InvokeRepeating("UpdateBuzzTime", 1f, 1f);
            }
		}
        if(mChallengeData != null)
        {            
            if (_ProfilePic != null)
            {
                // Host-owned challenges take their icon and flag from HostSystem; others load the
                // avatar by uuid and the flag from ChallengeOwnerCountry.
                if (challengeData.ChallengeOwnerUUID == HostSystem.GetHostUserID())
                {
                    _ProfilePic.SetTexture(HostSystem.GetHostIcon(challengeData.ChallengerName));
                }
                else
                {
                    _ProfilePic.UserID = uuid;
                }
            }

            if (_CountryIcon != null)
            {
                if (challengeData.ChallengeOwnerUUID == HostSystem.GetHostUserID())
                {
                    _CountryIcon.mainTexture = UserData.GetCountryFlag(HostSystem.GetHostCountry());
                }
                else
                {
                    _CountryIcon.mainTexture = UserData.GetCountryFlag(mChallengeData.ChallengeOwnerCountry);
                }
            }			
        }

        gameObject.SetActive(true);
        
        // The reply tutorial is considered only for host-owned challenges.
        if(mChallengeData!= null && mChallengeData.ChallengeOwnerUUID == HostSystem.GetHostUserID())
        {
            CheckForTutorial();
        }
    }

    private void CheckForTutorial()
    {
        // Runs only after the highlight tutorial is done and while the reply tutorial is not. The
        // Reply button's collider becomes the target if none is set.
        if(Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialHighlightvsFriends") && 
            !Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialReplyHostChallenge"))
        {
            Tutorial t = Singleton<TutorialManager>.Instance.GetTutorial("TutorialReplyHostChallenge");
            if (t != null && t.target == null)
            {
                t.target = _ReplyBtn.GetComponent<BoxCollider>();
            }
		
            Singleton<TutorialManager>.Instance.StartTutorial("TutorialReplyHostChallenge");
            Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinished;
        }
    }
	
    private void OnTutorialSkipped(Tutorial inTutorial)
    {
        // A skip sets the popup flag once and marks the reply tutorial complete.
        if(!PlayerPrefs.HasKey("FBPopupShownAfterHostChallenge"))
        {
            PlayerPrefs.SetInt("FBPopupShownAfterHostChallenge", 1);
            PlayerPrefs.Save();
        }
        Data.Persistent.MarkTutorialComplete("TutorialReplyHostChallenge");
    }


	private void OnTutorialFinished(Tutorial inTutorial)
	{
		if(inTutorial.name == "TutorialReplyHostChallenge")
		{
            if(!PlayerPrefs.HasKey("FBPopupShownAfterHostChallenge"))
            {
                PlayerPrefs.SetInt("FBPopupShownAfterHostChallenge", 1);
                PlayerPrefs.Save();
            }
			// Unity's overloaded null check stops a destroyed row from starting the coroutine,
			// while the unsubscribe below still runs.
			if(this != null)
				StartCoroutine(StartNextTutorial());
		
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OnTutorialFinished;
		}
	}
	
	private IEnumerator StartNextTutorial()
	{
		// Waits two end-of-frame points, then opens the reply panel as if Reply had been clicked.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		OnClickReply();
	}

    private void ShowAwaitingResponse(bool inStatus)
    {
        if(_WidgetDetails != null)
        {
            // The details widget and the awaiting label are always shown in opposite states.
            _WidgetDetails.SetActive(!inStatus);
        }

        if (_AwaitingResponse != null)
        {
            _AwaitingResponse.gameObject.SetActive(inStatus);
        }
    }

	private void ContainerStatus(bool inStatus)
    {
        if (_ChallengeContainer != null)
	    {
            _ChallengeContainer.SetActive(inStatus);
	    }
	}
	
	public void DeleteChallenge()
    {
        UiLoadingCursor.Show(true);
        // The result is handled in OnDeleteChallenge; mChallengeData must be set before this is
        // called.
        WSChallengeSystem.DeleteChallenge(OnDeleteChallenge, mChallengeData.ChallengeID);
    }


	private void OnDeleteChallenge(WebServiceEvent inEvent, string inData, object inUserData)
	{
        UiLoadingCursor.Show(false);

		if(inEvent == WebServiceEvent.COMPLETE) 
		{
			// The stake is returned only when the challenge has expired and the player owns it.
			// The deletion event is then raised; on failure, a popup is shown and the row stays.
			if(mChallengeData.HasExpired() && mChallengeData.ChallengeOwnerUUID == UserData.GetPlayerID())
			{
				if(!PWFModeManager.CanDeductMedalsAgainstParticipant(mChallengeData.ChallengeID))
				{
					PlayerIOManager.UserData.AddCurrency(CurrencyType.SoftCurrency, mChallengeData.BetAmount);
				}
				else
				{
					MedalSystemManager.AddOrDeductCurrentAmount(mChallengeData.BetMedalAmount, true);
				}
			}

			OnChallengeDelete();
		}
		else
		{
            UiLoadingCursor.Show(false);
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("challenge_delete_failed"), false);			
		}
	}

	public void OnClickReply()
	{
		LoadChallengeResult(true);
	}

	public void OnClickResult()
	{
		LoadChallengeResult(false);
	}

	public void OnClickShowProfile()
	{
		if(mChallengeData != null && mChallengeData.ChallengeOwnerUUID != HostSystem.GetHostUserID())
			UiProfile.ShowUi(_ProfilePic.UserID);
	}


    public void NudgeFriend()
    {
        // A nudge resends the challenge as JSON, and only when there is at least one receiver.
        if (mChallengeData != null && mChallengeData.Receivers != null && mChallengeData.Receivers.Length > 0)
        {
            UiLoadingCursor.Show(true);
            WSChallengeSystem.SendChallenge(OnNudgedFriend, mChallengeData.ToJson());
        }
    }

    private void OnNudgedFriend(WebServiceEvent inEvent, string inData, object inUserData)
    {
        // Any event other than PROGRESS, success or not, runs the cooldown update below.
        if (inEvent == WebServiceEvent.PROGRESS) return;

        List<CGChallengeData> sentChallengeList = PWFModeManager.GetSavedChallenges();
        if (sentChallengeList != null)
        {
            bool isFound = false;
            for (int i = 0; i < sentChallengeList.Count; i++)
            {
                if (sentChallengeList[i].ChallengeID == mChallengeData.ChallengeID)
                {
                    _NudgeBtn.isEnabled = false;
                    isFound = true;
                    // The cooldown in minutes is the second BuzzResetTimer value. With fewer than
                    // two values, it is 48 * 60 = 2880 minutes, that is, 48 hours. If the
                    // challenge is not found in the saved list, only the cursor is hidden.
                    int[] nGS = GameDataConfig.GetIntArray("BuzzResetTimer", new int[] { });
                    if (nGS != null && nGS.Length > 1)
                    {
                        sentChallengeList[i].BuzzExpireTime = ServerTime.pCurrentTime.AddMinutes(nGS[1]);
                    }
                    else
                    {
                        sentChallengeList[i].BuzzExpireTime = ServerTime.pCurrentTime.AddMinutes(48 * 60);
                    }
                    mChallengeData.BuzzExpireTime = sentChallengeList[i].BuzzExpireTime;
                    break;
                }
            }

            if (isFound)
            {
                if (OnChallengeUpdated != null)
                {
                    OnChallengeUpdated(mChallengeData);
                }
                PWFModeManager.SaveToSentChallenges(sentChallengeList);                
            }
        }

        UiLoadingCursor.Show(false);
    }

	private void LoadChallengeResult(bool isReply)
	{
		// Reply and Result both open the same panel prefab.
		ResourceManager.Load("playwithfriendsgroup/Panel-ChallengeResult", OnChallengeResultUiLoaded, ResourceManager.ResourceType.Object, isReply);
	}
	
	private void OnChallengeResultUiLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if( inEvent == ResourceEvent.COMPLETE )
		{
			UiChallengeResult result = Utilities.Instantiate<UiChallengeResult>(inObject, "UiChallengeResult", Singleton<GuiManager>.Instance._StatePanels);
			// The panel receives OnChallengeDelete as its callback, so it can raise this row's
			// deletion event. Load errors are ignored.
			result.InitUI(mChallengeData, OnChallengeDelete);
		}
		else if( inEvent == ResourceEvent.ERROR )
		{
		}
	}

    private void UpdateBuzzTime()
    {
        // Re-enables Nudge once the cooldown has passed while the challenge is still live, then
        // stops ticking.
        if (!mChallengeData.HasExpired() && mChallengeData.HasBuzzExpired())
        {
            CancelInvoke("UpdateBuzzTime");
            _NudgeBtn.isEnabled = true;
        }
    }

    private void UpdateExpiryTime()
	{
		if(mChallengeData != null)
		{
			if(mChallengeData.HasExpired())
			{
				// On expiry, both tickers stop and the row switches to Okay only.
				_ExpiryTimeText.text = Localization.Get("challenge_expired");
                CancelInvoke("UpdateExpiryTime");
                CancelInvoke("UpdateBuzzTime");
                SetButtonStatus(false, false, false, true, false);
                Debug.Log("Challenge expired, Disabling the button.");
            }
			else
			{
				// The remaining seconds are truncated to a long; for example, 90.7 seconds left is
				// passed as 90.
				_ExpiryTimeText.text = String.Format(Localization.Get("expires_in"),TimeUtilities.GetTimerStringShort((long)(mChallengeData.ChallengeExpiryTime - ServerTime.pCurrentTime).TotalSeconds));
			}
		}
	}

    public void OnChallengeDelete()
	{
		if(OnChallengeItemDeleted != null) OnChallengeItemDeleted(this);
	}

	private void OnDestroy()
	{
		OnChallengeItemDeleted = null;
	}

    /// <summary>
    /// Prepares the row for reuse by re-enabling Reply, hiding the container and cancelling both
    /// tickers; mChallengeData is kept.
    /// </summary>
    public void Reset()
    {
        if (_ReplyBtn != null)
        {
            _ReplyBtn.isEnabled = true;
        }

        ContainerStatus(false);

        CancelInvoke("UpdateBuzzTime");
        CancelInvoke("UpdateExpiryTime");
    }

    /// <summary>
    /// Null widgets are skipped. The results background follows the result flag, and the nudge text
    /// follows the waiting flag.
    /// </summary>
    private void SetButtonStatus(bool inReply, bool inResult, bool inExpiry, bool inOkay, bool inWaiting)
    {
        if (_ReplyBtn != null)
        {
            _ReplyBtn.gameObject.SetActive(inReply);
        }

        if (_ResultBtn != null)
        {
            _ResultBtn.gameObject.SetActive(inResult);
        }

        if (_ResultsBG != null)
        {
            _ResultsBG.gameObject.SetActive(inResult);
        }

        if (_ExpiryTimeText != null)
        {
            _ExpiryTimeText.gameObject.SetActive(inExpiry);
        }

        if (_OkayBtn != null)
        {
            _OkayBtn.gameObject.SetActive(inOkay);
        }

        if (_NudgeBtn != null)
        {
            // Visibility is set on the Nudge button's parent. When it is shown, the button is
            // enabled only if the buzz cooldown has expired.
            _NudgeBtn.transform.parent.gameObject.SetActive(inWaiting);
            if (inWaiting)
            {
                _NudgeBtn.isEnabled = mChallengeData.HasBuzzExpired();
            }
        }

        if (_NudgeText != null)
        {
            _NudgeText.gameObject.SetActive(inWaiting);
        }
    }
}
