/*
 * Holds a generic popup panel, its per-call settings in PopupData, and serializable colour sets
 * for its OK and cancel buttons. Most ShowPanel overloads only fill a new PopupData and set
 * _showPopup. Nothing appears until CheckForPopup passes that data to ShowPanel(PopupData), which
 * localizes texts, rebinds the three callback events, arranges the buttons and shows the panel.
 * ShowPopupWithCollectButton and ShowPopupOnlyText show their variants at once. Button clicks run
 * the stored callback and hide through HidePanel, which clears all three events.
 */
using System;
using UnityEngine;
using SelneRa;
using Bradadex;

/// <summary>
/// Colour set for one popup state, labelled by _State, with separate colours for the OK and cancel
/// buttons.
/// </summary>
[Serializable]
public class PopupColorInfo
{
	public string		_State;
	public ButtonColorInfo _OkButton;
	public ButtonColorInfo _CancelButton;

}

[Serializable]
public class ButtonColorInfo
{
	public Color		_SpriteColor;
	public Color		_NormalColor;
	public Color		_HoverColor;
	public Color		_PressedColor;
}

/// <summary>
/// Settings for one popup. ShowPanel(PopupData) reads every field except the collect and reward
/// ones, which only ShowPopupWithCollectButton uses.
/// </summary>
public class PopupData
{
	public string title;
	public string message;

	public string okayText;
	public string collectText;
	public string rewardAmount;
	public string rewardSprite;

	public Action onOkayClicked;

	public string cancelText;
	public Action onCancelClicked;

	public bool showCancel;
	public bool showOk;
	public bool useInput;

	public bool _ShowClose;
	public Action OnCloseClicked;

}

public class PopupPanel : GuiPanel
{
	public UILabel _Title;
	public GameObject btnOkay;
	public GameObject btnCancel;
	public GameObject btnCollect;
	public GameObject _CloseBtn;
	public UILabel lblOkayText;
	public UISprite _OkaySprite;
	public UIButton _OkayButtonUI;
	public UILabel lblCancleText;
	public UISprite _CancelSprite;
	public UISprite rewardSprite;
	public UILabel lblCollectText;
	public UILabel lblRewardAmount;
	public UIButton _CancelButtonUI;
	public Transform posOkaySingle;
	public Transform posOkayDouble;
	public UILabel lblInfo;
	public UIInput input;
	public UILabel lblInput;
	public UITable _Table;
	public string	_SubState = string.Empty;
	private PopupData _popupData;
	/// <summary>
	/// Set by the storing ShowPanel overloads and cleared by CheckForPopup once the stored popup is
	/// shown.
	/// </summary>
	private bool _showPopup;

	/// <summary>
	/// The OK and cancel defaults are localization keys. defaultMessage is shown as is when no
	/// message is given.
	/// </summary>
	private string defaultMessage = "default_popup_txt";
	private string defaultOkayText = "ok";
	private string defaultCancelText = "cancel";

	public event System.Action OnOkayClicked;
	public event System.Action OnCancelClicked;
	public event System.Action OnCloseClicked;

	public BullyFSM _FSM;

	void Start()
	{
		if(btnOkay != null)
			UIEventListener.Get(btnOkay).onClickBegin += HandleBtnOkayOnClicked;
		if(btnCancel != null)
			UIEventListener.Get(btnCancel).onClickBegin += HandleBtnCancelOnClicked;

		if(_CloseBtn != null)
		{
			UIEventListener.Get(_CloseBtn).onClickBegin += HandleCloseBtnOnClicked;
		}
		// Collect listens on onClick, while the other buttons use onClickBegin, but it reaches the
		// same okay handler.
		if(btnCollect != null)
			UIEventListener.Get(btnCollect).onClick += HandleBtnOkayOnClicked;
	}

	public override void Init ()
	{
		base.Init ();
	}

	public void ShowInfoPanel(string message)
	{
		// Shows neither OK nor cancel, and like the other storing overloads it waits for
		// CheckForPopup.
		ShowPanel(message, defaultOkayText, null, defaultCancelText, null, false, false, false);
	}

	public void ShowPanel (string message, bool showCancel = false)
	{
		ShowPanel (message, defaultOkayText, null, defaultCancelText, null, showCancel, false, true);
	}
	public void ShowPanel(string message, System.Action onOkayClicked, bool showCancel = false)
	{
		ShowPanel (message, defaultOkayText, onOkayClicked, defaultCancelText, null, showCancel, false, true);
	}

	public void ShowPanel (string message, string okayText, bool showCancel = false)
	{
		ShowPanel (message, okayText, null, defaultCancelText, null, showCancel, false, true);
	}
	public void ShowPanel(string message, string okayText, System.Action onOkayClicked, bool showCancel = false)
	{
		ShowPanel (message, okayText, onOkayClicked, defaultCancelText, null, showCancel, false, true);
	}

	public void ShowPanel(string message, System.Action onOkayClicked, System.Action onCancelClicked)
	{
		ShowPanel (message, defaultOkayText, onOkayClicked, defaultCancelText, onCancelClicked, true, false, true);
	}

	public void ShowPanel(string message, string okayText, System.Action onOkayClicked, System.Action onCancelClicked, string cancelText)
	{		
		ShowPanel (message, okayText, onOkayClicked, cancelText, onCancelClicked, true, false, true);
	}

	/// <summary>
	/// Only stores the settings. The popup appears on the next CheckForPopup call, and a second
	/// call before then replaces the stored data.
	/// </summary>
	public void ShowPanel(string message, string okayText, System.Action onOkayClicked, string cancelText, System.Action onCancelClicked, bool showCancel = false,  bool useInput = false, bool showOk = true, System.Action onCloseClicked = null, bool inClose = false, string inTitle = "")
	{
		_popupData = new PopupData();
		_popupData.title = inTitle;
		_popupData.message = message;
		_popupData.okayText = okayText;
		_popupData.onOkayClicked = onOkayClicked;
		_popupData.cancelText = cancelText;
		_popupData.onCancelClicked = onCancelClicked;
		_popupData.showCancel = showCancel;
        _popupData.showOk = showOk;
        _popupData.useInput = useInput;
		_popupData._ShowClose = inClose;
		_popupData.OnCloseClicked = onCloseClicked;
		_showPopup = true;
    }

	public void ShowPanel (PopupData popupData, bool localize = true)
	{
		// A panel that is already active is hidden without animation before it is refilled and
		// shown again.
		if (gameObject.activeSelf)
			Hide (false);

		if (!string.IsNullOrEmpty (popupData.title) && localize) {
			_Title.text = Localization.Get (popupData.title);
		} else {
			_Title.text = popupData.title;
		}	

		//reset callbacks
		OnOkayClicked = null;
		OnCancelClicked = null;
		OnCloseClicked = null;	

		// The events were nulled first, so only this popup's callbacks are attached. Adding a null
		// callback leaves the event null.
		OnOkayClicked += popupData.onOkayClicked;
		OnCancelClicked += popupData.onCancelClicked;
		OnCloseClicked += popupData.OnCloseClicked;

		if (!string.IsNullOrEmpty (popupData.okayText)) {
			string okayText = popupData.okayText;
			if (localize) {
				lblOkayText.text = Localization.Get (okayText);
			} else {
				lblOkayText.text = okayText;
			}
		} else if (lblOkayText != null) {
			lblOkayText.text = Localization.Get (defaultOkayText);
		}

		if(!string.IsNullOrEmpty(popupData.cancelText))
		{
			string cancelText = popupData.cancelText;
			// Cancel text is always localized, even when localize is false.
			lblCancleText.text = Localization.Get(cancelText);
		}
		else if(lblCancleText != null)
				lblCancleText.text = Localization.Get(defaultCancelText);

		if(btnOkay != null)
				btnOkay.SetActive(popupData.showOk);
		if(btnCollect != null)
			btnCollect.SetActive(false);
		if(btnCancel != null)
				btnCancel.SetActive(popupData.showCancel);
		if(_CloseBtn != null)
			_CloseBtn.SetActive(popupData._ShowClose);

		if(btnOkay != null)
		{
			// A lone OK button sits at the single position. With cancel visible it moves to the
			// paired position.
			if(!popupData.showCancel)
			{		
				btnOkay.transform.localPosition = posOkaySingle.localPosition;
			}
			else
			{
				btnOkay.transform.localPosition = posOkayDouble.localPosition;
			}
		}

		if(! string.IsNullOrEmpty(popupData.message))
		{
			if(localize)
			{
				// In the localized message every ';' becomes ','. An unlocalized message is shown
				// untouched.
				lblInfo.text = Localization.Get(popupData.message).Replace(";",",");
			}
			else
			{
				lblInfo.text = popupData.message;
			}
		}
		else if(lblInfo != null)
		{
			lblInfo.text = defaultMessage;
		}

		// Input mode empties the info label and shows the message in lblInput instead.
		if(popupData.useInput && lblInfo != null)
		{
			lblInfo.text = string.Empty;
			if(! string.IsNullOrEmpty(popupData.message))
			{
				lblInput.text = Localization.Get(popupData.message).Replace(";",",");
			}
			else
			{
				lblInput.text = popupData.message;
			}
		}

		// When cancel is shown, the cancel button becomes _BackButton. Otherwise the OK button
		// does, if shown. With neither shown, _BackButton keeps its earlier value.
		if (popupData != null && popupData.showCancel) {
			UIButton cancelButton = btnCancel.GetComponent<UIButton> ();
			if (cancelButton != null) {
				_BackButton = cancelButton;
			}
		} else if (popupData != null && popupData.showOk && !popupData.showCancel) {
			UIButton okayButton = btnOkay.GetComponent<UIButton>();
			if(okayButton != null)
				_BackButton = okayButton;
		}
		
		if (input != null)
				input.gameObject.SetActive (popupData.useInput);

		// The table is repositioned only after the new content is in place and the panel is shown.
		Show (true);
		if (_Table != null)
			_Table.Reposition ();
	}

	public void ShowPopupWithCollectButton(PopupData popupData, bool localize)
	{

		// Unlike ShowPanel(PopupData), this path hides an active panel with animation.
		if (gameObject.activeSelf)
			Hide (true);

		if (!string.IsNullOrEmpty (popupData.title) && localize) {
			_Title.text = Localization.Get (popupData.title);
		} else {
			_Title.text = popupData.title;
		}	
		
		OnOkayClicked = null;
		OnCancelClicked = null;
		OnCloseClicked = null;		

		OnOkayClicked += popupData.onOkayClicked;
		OnCancelClicked += popupData.onCancelClicked;
		OnCloseClicked += popupData.OnCloseClicked;

		if (!string.IsNullOrEmpty (popupData.collectText)) {
			string okayText = popupData.collectText;
			if (localize) {
				lblCollectText.text = Localization.Get (okayText);
			} else {
				lblCollectText.text = okayText;
			}
		} else if (lblCollectText != null) {
			lblCollectText.text = Localization.Get ("collect");
		}


		// Only the collect button stays visible, and it raises the okay callback.
		if(btnOkay != null)
			btnOkay.SetActive(false);
		if(btnCancel != null)
			btnCancel.SetActive(false);
		if(_CloseBtn != null)
			_CloseBtn.SetActive(false);
		if(btnCollect != null)
			btnCollect.SetActive(true);

		if(! string.IsNullOrEmpty(popupData.message))
		{
			if(localize)
				lblInfo.text = Localization.Get(popupData.message).Replace(";",",");
			else
				lblInfo.text = popupData.message;
		}
		else if(lblInfo != null)
		{
			lblInfo.text = defaultMessage;
		}

		if(rewardSprite != null && !string.IsNullOrEmpty(popupData.rewardSprite))
		{
			rewardSprite.spriteName = popupData.rewardSprite;
		}

		if(lblRewardAmount != null && ! string.IsNullOrEmpty(popupData.rewardAmount))
		{
			lblRewardAmount.text = popupData.rewardAmount;
		}

		Show(true);
		
		if(_Table != null)
			_Table.Reposition();

	}

	/// <summary>
	/// Replaces only the message label of the current popup, with the same ';' to ',' replacement.
	/// </summary>
	public void SetPopupText(string text)
	{
			lblInfo.text = Localization.Get( text ).Replace(";",",");	
	}

	/// <summary>
	/// Shows title and message with OK, cancel and close hidden. The callbacks and the collect
	/// button are left as they are.
	/// </summary>
	public void ShowPopupOnlyText(PopupData data)
	{
		_Title.text = Localization.Get(data.title);
		lblInfo.text = Localization.Get(data.message);

		if (btnCancel != null)
		{
			btnCancel.SetActive(false);
		}
		if (_CloseBtn != null)
		{
			_CloseBtn.SetActive(false);
		}
		if (btnOkay != null)
		{
			btnOkay.SetActive(false);
		}

		Show(true);
	}
	public void HidePanel(bool animate = true)
	{
		Hide(animate);

		OnOkayClicked = null;
		OnCancelClicked = null;
		OnCloseClicked = null;
	}

	/// <summary>
	/// The cancel callback runs before hiding, and HidePanel then clears it.
	/// </summary>
	public void CancelPanel()
	{
		if(OnCancelClicked != null)
		{
			OnCancelClicked();
		}

		HidePanel(true);
	}

	public void ClosePanel()
	{
		if(OnCloseClicked != null)
		{
			OnCloseClicked();
		}

		HidePanel(true);
	}

	/// <summary>
	/// Shows the popup stored by an earlier ShowPanel overload, with localization on, and clears
	/// the flag so it shows only once.
	/// </summary>
	public void CheckForPopup()
	{
		if(_showPopup)
		{
			ShowPanel (_popupData);
			_showPopup = false;
		}
	}

	protected override void OnShown ()
	{
		base.OnShown ();
	}

	void HandleBtnOkayOnClicked(GameObject obj)
	{
		// The delegate is copied first, because HidePanel sets OnOkayClicked to null.
		System.Action onOkay = OnOkayClicked;

		HidePanel(true);

		if(onOkay != null)
		{
			// The callback runs after the hide, so a callback that opens a new popup keeps its
			// handlers.
			onOkay();
		}
	}

	void HandleBtnCancelOnClicked(GameObject obj)
	{
		CancelPanel();
	}

	void HandleCloseBtnOnClicked(GameObject obj)
	{
		ClosePanel();
	}
}
