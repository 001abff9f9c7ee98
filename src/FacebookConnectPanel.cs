/*
 * Shows a single Facebook-connect prompt from a resource prefab, unless one is already up or the
 * user is logged in, and records the showing in saved user data. Awake places the prompt under the
 * overlay panels and hooks the out-tween so the prompt is destroyed when it finishes. Pressing the
 * Facebook button starts a login. Success calls the yes callback, shows a connected message and
 * hides the prompt. Failure or the back button calls the no callback and hides it.
 */
using System;
using UnityEngine;
using SelneRa;
using SelneRa.Facebook;

public class FacebookConnectPanel : GuiPanel
{
	/// <summary>
	/// This static flag is shared by all instances. Show sets it, and only the out-tween clears it,
	/// so a Show call during the hide animation is ignored.
	/// </summary>
	private static bool mIsShown = false;


    public static bool pIsShown
    {
        get { return mIsShown; }
    }
	#region MonoBehaviour changes

	public static void Show(System.Action yesCallback, System.Action noCallback)
	{
		if (mIsShown || FacebookManager.pIsLoggedIn)
		return;

		GameObject prefab = SelneRa.ResourceManager.LoadFromResources<GameObject>("Panel - FacebookConnect");
		if (prefab != null)
		{
			GameObject go = GameObject.Instantiate (prefab);
			FacebookConnectPanel component = go.GetComponent<FacebookConnectPanel> ();
			if (component != null)
            {
                // The timestamp and show count are saved only when the prefab carries this
                // component.
                UserData.pInstance.SetCustomData("FBConnectTimeStamp", ServerTime.pCurrentTimeString);
                UserData.pInstance.FBConnectShown++;
                UserData.Save();

				mIsShown = true;
				component.Show ();

                component._BagTexture.mainTexture = SelneRa.SoccerHeroes.UI.Bag.UIBagController.GetBagTextureFor(GameDataConfig.GetString("FBCollectBagType", "Common"));

                if (yesCallback != null)
                    component.OnConnectToFacebookYes += yesCallback;

                if (noCallback != null)
                    component.OnConnectToFacebookNo += noCallback;
			}
		}
	}

    public GameObject _FacebookButton;

    public System.Action OnConnectToFacebookYes, OnConnectToFacebookNo;

    public UITexture _BagTexture;

    protected override void Awake()
	{
		base.Awake ();

		// Resets scale and position after reparenting, so the prompt sits at the overlay origin at
		// unit scale.
		transform.parent = Singleton<GuiManager>.Instance._OverlayPanels;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;

		OnTweenOutComplete += OnOutTweenDone;
	}

	public void Start()
	{
		if (_BackButton != null) 
		{
			UIEventListener.Get (_BackButton.gameObject).onClick += delegate(GameObject go) 
			{
				OnClose ();
			};
		}

		if (_FacebookButton != null) {
			UIEventListener.Get (_FacebookButton).onClickBegin += delegate(GameObject go) 
					{
						OnFacebookPressed ();
			};
		}
	}

	#endregion

	#region Events

	private void OnFacebookPressed()
	{
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            UiLoadingCursor.Show(true);
            FacebookManager.Instance.OnLogin += OnFBLogin;
            FacebookManager.Instance.Login();
        }
        else
        {
            GuiManager.ShowNoInternetPopUp();
        }
	}

	private void OnFBLogin(bool success)
	{
        FacebookManager.Instance.OnLogin -= OnFBLogin;
        UiLoadingCursor.Show(false);
        
		if (success) {
            if (OnConnectToFacebookYes != null)
                OnConnectToFacebookYes();
            // Cleared so the yes callback runs at most once.
            OnConnectToFacebookYes = null;

            GuiManager.ShowConnectedToFBMessage();

            Singleton<GuiManager>.Instance.Popup.OnDidHide += HandlePopupHidden;

			Hide ();
            
		} else {
			// A failed login is handled like a close, so the no callback runs.
			OnClose ();
		}
	}

	void HandlePopupHidden (GuiPanel panel)
	{
		Singleton<GuiManager>.Instance.Popup.OnDidHide -= HandlePopupHidden;
		
	}

	private void OnClose()
	{
		if (OnConnectToFacebookNo != null)
			OnConnectToFacebookNo ();

		Hide ();
	}

	#endregion

	#region Private functions

	private void OnOutTweenDone()
	{
		mIsShown = false;

		// Unsubscribes before the object is destroyed.
		OnTweenOutComplete -= OnOutTweenDone;
		
		GameObject.Destroy(this.gameObject);
	}

	#endregion
}
