/*
 * Keeps one registered instance that holds the shared UI pieces (popup, transition, fade, purchase
 * confirmation) and puts static helpers in front of them. Most of the static helpers check that
 * Instance and the target panel exist before use. The transition panel is reference-counted: each
 * show adds one and each hide removes one, so nested loading steps keep it up until the last one
 * ends. A connectivity listener, added in Start and removed in OnDestroy, turns offline and online
 * changes into a no-internet popup in the Startup level or into transition panel text elsewhere.
 * Awake initializes the scene's panels, and Update polls the popup panel every frame.
 */
using UnityEngine;
using System;
using System.Collections;
using SelneRa;


public class GuiManager : Singleton<GuiManager>
{
    /// <summary>
    /// Static, so the gate set by AllowNoInternetPopUp covers every caller; ShowNoInternetPopUp
    /// returns at once while it is false.
    /// </summary>
    private static bool mCanShowNoInternetPopup = true;

	public GameObject	_Root;
	public PopupPanel	popupPanel;
	public EffectsPanel _EffectsPanel;
	public UiTransitionPanel _TransitionPanel;
	public UiFadeInOutTransition _FadeInOutTransition;
	public VideoAdRewardPopup _VideoRewardPopupPanel;
	public LivesRefillPanel _BuyLivesPanel;
	
	public PurchaseConfirmationPanel purchaseConfirmationPanel;

    public float _TransitionDeay = 0.8f;

	public Transform _OverlayPanels;
	public Transform _StatePanels;
	public Transform _iPhoneXScaler = null;
	
	/// <summary>
	/// Counts transition panel shows that have not been matched by a hide. Two ShowTransitionPanel
	/// calls make it 2; the first HideTransitionPanel drops it to 1 and the panel stays up; the
	/// second drops it to 0 and the panel hides.
	/// </summary>
	private int mTransitionCallRefCount = 0;

	/// <summary>
	/// True only while the offline message raised by OnInternetStatusChanged is up, so the online
	/// branch closes that popup and not one opened for some other reason.
	/// </summary>
	private bool mShowingNoInternetPopup = false;
	public bool pProcessing { get { return UiLoadingCursor.IsActive() || _TransitionPanel.gameObject.activeSelf; } }

	public PopupPanel Popup { get { return popupPanel; } }
	
	UILabel feedbackLabelClone = null;
	
	public void ShowFeedbackLabel(GameObject parent,UILabel feedbackLabel,string text)
	{
		// Clones the template label under parent. The field keeps only the most recent clone, and
		// OnTweenDone destroys whichever clone it references at that moment.
		feedbackLabelClone = NGUITools.AddChild(parent, feedbackLabel.gameObject).GetComponent<UILabel>();
		feedbackLabelClone.text = text;
		
		feedbackLabelClone.gameObject.SetActive(true);
		feedbackLabelClone.GetComponent<UILabel>().MakePixelPerfect();
		
		UITweener tweenScript = feedbackLabelClone.GetComponent<UITweener>();

		// Added as a one-shot handler, so it is removed after its first run; the clone is torn
		// down when its tween finishes.
		EventDelegate.Add(tweenScript.onFinished,OnTweenDone,true);
	}

	public void ShowPurchaseConfirmation(string itemName, int cost, System.Action okCallback, System.Action cancelCallback = null, int yOffset = 0)
	{
		if (purchaseConfirmationPanel)
			purchaseConfirmationPanel.ShowPanel(itemName, cost, okCallback, cancelCallback, yOffset);
	}

	public void CancelPurchaseConfirmation()
	{
		if (purchaseConfirmationPanel && purchaseConfirmationPanel.isShown)
			purchaseConfirmationPanel.Cancel();
	}

	public static void HideTransitionPanel()
	{
		if (Instance != null && Instance._TransitionPanel != null)
		{
			// The count never goes below zero. A hide that comes with no matching show still hides
			// the panel, because the count is already 0.
			if (Instance.mTransitionCallRefCount > 0)
				Instance.mTransitionCallRefCount--;
			
			if (Instance.mTransitionCallRefCount <= 0)
				Instance._TransitionPanel.Hide();
		}
	}

	public static void HideTransitionPanel(float delay)
	{
		if (Instance != null && Instance._TransitionPanel != null)
		{
			// The count drops only when the coroutine finishes, after delay seconds of scaled game
			// time.
			Instance.StartCoroutine(Instance.HideTransition(delay));
		}
	}

    public static void AllowNoInternetPopUp(bool state)
    {
        mCanShowNoInternetPopup = state;
    }

	// shows the generic transition panel with the specified transition text key and priority
	public static void ShowTransitionPanel(string transitionTextKey = "loading", UiTransitionPanel.TextPriority priority = UiTransitionPanel.TextPriority.Overridable)
	{
		if (Instance != null && Instance._TransitionPanel != null)
		{
			Instance._TransitionPanel.ShowTransition(transitionTextKey, priority);
			Instance.mTransitionCallRefCount++;
		}
	}

	public static bool IsTransitionPanelActive()
	{
		return Instance != null && Instance._TransitionPanel != null && Instance._TransitionPanel.gameObject.activeInHierarchy;
	}

	public static void ShowFadingTransition(bool animateIn, Action callback = null)
	{
		if (Instance != null && Instance._FadeInOutTransition != null)
		{
			Instance._FadeInOutTransition.AnimateBackground(animateIn, callback);
		}
	}

	public static void ShowNoInternetPopUp(Action inOkayClicked = null, bool showOk = true, bool showBtns = true)
	{

        if (!mCanShowNoInternetPopup) return;

        // In the Startup level the message is a PopupData popup. Any other level shows it as
        // localized text on the transition panel instead.
        if (ResourceManager.pCurrentLevel == "Startup")
        {
            PopupData lPopup = new PopupData();
            lPopup.showOk = showOk;
            lPopup.title = "NO INTERNET CONNECTION!";
            lPopup.message = "Please check your network connection and try again! ";
            if (inOkayClicked != null)
                lPopup.onOkayClicked = inOkayClicked;
            if (showBtns)
                Instance.popupPanel.ShowPanel(lPopup);
            else if (Instance.popupPanel != null)
                Instance.popupPanel.ShowPanel(lPopup, false);
        }
        else if (Instance._TransitionPanel != null)
        {
            Instance._TransitionPanel.ShowTransition("dialog_photon_connection_retry_inprogress_message", UiTransitionPanel.TextPriority.Overridable, "no_internet", "no_net_desc");
        }
	}

	public static void ShowConnectedToFBMessage()
	{
		bool fbLinkedBefore = false;

		// A missing key means this is the first link for this player. They get the popup with the
		// collect label. If the player data already had the key, the OK version shows only while
		// this device's PlayerPrefs lacks it. Both popups pass OnCollectFBReward as their
		// callback.
		if (UserData.pPlayer.publicData.ContainsKey("FB_Linked"))
					{
			fbLinkedBefore = true;
		}

		BRADADEX.WebService.GSUserData.SavePlayerData(new System.Collections.Generic.Dictionary<string, object>() { { "FB_Linked", true } });

		if (!fbLinkedBefore)
		{
			Instance.popupPanel.ShowPanel(Localization.Get("fb_conn_success"), Localization.Get("collect"), Instance.OnCollectFBReward, string.Empty, null, false, false, true, null, false, Localization.Get("fb_connect"));
		}
		else if (!PlayerPrefs.HasKey("FB_Linked"))
		{
			Instance.popupPanel.ShowPanel(Localization.Get("fb_conn_success"), Localization.Get("ok"), Instance.OnCollectFBReward, string.Empty, null, false, false, true, null, false, Localization.Get("fb_connect"));
		}

		// Set after the checks so the second popup appears at most once on this device.
		PlayerPrefs.SetInt("FB_Linked", 0);
	}

	// Use this for initialization
	void Awake ()
	{
		RegisterSingleton(this);
		// Each panel's Init sets its active state from isShown. FindObjectsOfType returns only
		// active objects, so panels under inactive parents are skipped here.
		GuiPanel[] lPanels = FindObjectsOfType(typeof(GuiPanel)) as GuiPanel[];
		for (int i = 0; i < lPanels.Length; i++)
		{
			lPanels[i].Init();
		}

		if (popupPanel != null)
		{
			popupPanel.Init();
		}
	}
	
	void Start ()
	{
		// Paired with RemoveListener in OnDestroy so a destroyed manager does not keep receiving
		// status changes.
		ConnectivityMonitor.AddListener(OnInternetStatusChanged);
	}

	void OnDestroy()
	{
		ConnectivityMonitor.RemoveListener(OnInternetStatusChanged);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (popupPanel != null)
		{
			popupPanel.CheckForPopup();
		}
	}
	
	void OnTweenDone()
	{
		if(feedbackLabelClone != null)
		{
			feedbackLabelClone.gameObject.SetActive(false);
			NGUITools.Destroy(feedbackLabelClone.gameObject);
			feedbackLabelClone = null;
		}
	}

	void OnInternetStatusChanged(ConnectivityMonitor.Status newStatus)
	{
		// dont want to handle unknown state yet, just wait until it changes to online or offline
		if (newStatus == ConnectivityMonitor.Status.PendingVerification || ((mShowingNoInternetPopup || (popupPanel != null && popupPanel.gameObject.activeSelf)) && !mShowingNoInternetPopup))	return;

		bool connected = newStatus == ConnectivityMonitor.Status.Online;

		if (!connected)
		{
			mShowingNoInternetPopup = true;

			Debug.Log("GuiManager: OnInternetStatusChanged : " + newStatus + ", Showing no internet msg");

			// showOk and showBtns are false, so in Startup the popup goes through the
			// ShowPanel(data, false) call.
			ShowNoInternetPopUp(null, false, false);

			return;
		}
		else
		{
			// Undoes whichever form the offline message took. The transition panel is hidden
			// directly, without changing mTransitionCallRefCount.
			if (ResourceManager.pCurrentLevel == "Startup")
			{
				if (popupPanel != null && mShowingNoInternetPopup)
				{
					popupPanel.Hide();
				}
			}
			else if (Instance._TransitionPanel != null)
			{
				Instance._TransitionPanel.Hide();
			}

			mShowingNoInternetPopup = false;

			Debug.Log("GuiManager: Internet state changed " + newStatus);
		}
	}

	IEnumerator HideTransition(float delay)
	{
		yield return new WaitForSeconds(delay);
		HideTransitionPanel();
	}


	public IEnumerator UnblockClickAfterDelay(float delay)
	{
		// Waits in real time, so a paused or scaled Time.timeScale does not delay unblocking.
		// Callers must run it through StartCoroutine.
		yield return new WaitForSecondsRealtime(delay);

		UIButton.pBlockEvents = false;
		UIToggle.pBlockEvents = false;
	}

	void OnCollectFBReward()
	{
		UserData.pInstance.UpdateCurrencyWithAnimation(1);
	}

	public static void PlayTweenArray(UITweener[] tweensToPlay)
	{
		foreach (UITweener lTween in tweensToPlay)
		{
			// Resetting first makes each tween replay from its start even if it has played before.
			lTween.ResetToBeginning();
			lTween.enabled = true;
		}
	}
}
