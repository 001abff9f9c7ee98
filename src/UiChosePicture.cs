/*
 * Lets the player pick a profile picture from a grid: a Facebook picture when logged in, plus
 * every texture in the "avatars" asset bundle. Start runs a coroutine that waits for the end of
 * the frame so the scroll panel's size is known, then lays out three square cells per row. Picking
 * a tile writes useFBAvatar or the equipped avatar to UserData immediately. Hide then saves the
 * equipment if the avatar changed and sends user details if the Facebook choice differs from the
 * value read in OnShown. Either successful result refreshes _UIProfile.
 */
using System;
using UnityEngine;
using System.Collections;
using SelneRa;
using SelneRa.Facebook; 
using SelneRa.UI;
using BRADADEX.WebService;


public class UiChosePicture : GuiPanel {
    public UITexture _FacebookPic;
    public UITexture _AvatarPic;

    [Header("UiProfile")]
    public UiProfile _UIProfile;

    public Action<bool> OnPlayerPictureChanged;
    
    [Header("Profile pic selection")]
    public UIScrollView _ScrollView_ProfilePic;
    public UIGrid _GridProfilePic;
	public GameObject _PFProfilePic;

    [Header("Not setting via inspector")]
    [SerializeField]
    bool mIsAnyThingChangedForProfilePic = false;
    [SerializeField]
    bool mUseFbPic = false;

	void Start () {
        StartCoroutine("InitializeGrid");
        UIEventListener.Get(_BackButton.gameObject).onClickBegin += (go) =>  { Hide(); };
	}

    protected override void OnShown()
    {
        base.OnShown();
        mIsAnyThingChangedForProfilePic = false;
        // A null useFBAvatar counts as false.
        mUseFbPic = UserData.pPlayer.useFBAvatar == null ? false : (bool)UserData.pPlayer.useFBAvatar;
    }

    void OnImageLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        // Sometimes a callback is delayed if the asset isn't downloaded from the previous session, 
        // since it's possible to close the stage panel before the callback happens, lets check for null this to be safe
        if(this == null) return;
        
        if(inEvent == ResourceEvent.COMPLETE)
        {
            _FacebookPic.mainTexture = inObject as Texture2D;
        }
    }

    public override void Hide(bool animate = true)
    {
        base.Hide(animate);
        if (mIsAnyThingChangedForProfilePic)
        {
            GSEquipment.SaveEquipped(UserData.pPlayer.equippedItems, OnWebServiceResult);
        }
        
        // Sends nothing when useFBAvatar is null. For example, shown with false and then the
        // Facebook tile picked gives true, which differs, so user details are sent.
        if ((UserData.pPlayer.useFBAvatar != null) && (mUseFbPic != (bool)UserData.pPlayer.useFBAvatar))
        {
            GSUserData.ChangeUserDetails(OnChangeUserDetails);
        }
    }

    void HandleOnFacebookPicClicked(GameObject go)
    {
		ShowConfirmationPopup(false);
    }

    void HandleOnAvatarPicClicked(GameObject go)
    {
		ShowConfirmationPopup(true);
    }
	
	/// <summary>
	/// OnPlayerPictureChanged receives true for the avatar choice and false for Facebook. The panel
	/// then hides, which runs the saves in Hide.
	/// </summary>
	void ShowConfirmationPopup(bool useAvatarPic)
	{
		PopupData data = new PopupData();
		if (useAvatarPic)
		{
			data.message = Localization.Get("choose_pic_avatar");
		}
		else
		{
			data.message = Localization.Get("choose_pic_fb");
		}
		data.showOk = true;
		data.showCancel = true;
		data.okayText = Localization.Get("yes").ToUpper();
		data.cancelText = Localization.Get("no").ToUpper();
		data.title = Localization.Get("confirm").ToUpper();
		
		data.onOkayClicked += () =>
		{
			if(OnPlayerPictureChanged != null)
				OnPlayerPictureChanged(useAvatarPic);
            Hide();
		};
		GuiManager.Instance.Popup.ShowPanel(data);
	}

    IEnumerator InitializeGrid()
    {
        yield return new WaitForEndOfFrame();
        // Cells are a third of the view width, so a 600-wide view gives 200×200 cells. Each tile
        // sprite is 90% of that, floored, giving 180.
        _GridProfilePic.cellWidth = _ScrollView_ProfilePic.gameObject.GetComponent<UIPanel>().GetViewSize().x / 3;
        _GridProfilePic.cellHeight = _GridProfilePic.cellWidth;

        if (FacebookManager.pIsLoggedIn)
        {
            var fbProfilePic = Utilities.AddChild(_GridProfilePic.transform, _PFProfilePic);
             UIProfilePic fbpic = fbProfilePic.GetComponent<UIProfilePic>();
             if (FacebookManager.pCurrentUser.Picture != null)
             {
				 fbpic._Texture.mainTexture = FacebookManager.pCurrentUser.Picture;
             }
             else
             {
                 // The tile is passed as user data, so OnFBProfilePicLoaded knows which texture to
                 // fill.
                 ResourceManager.LoadURL(FacebookManager.pCurrentUser.UrlToPicture, OnFBProfilePicLoaded, ResourceManager.ResourceType.Texture, fbpic);
             }

             fbpic._Sprite.width = Mathf.FloorToInt(_GridProfilePic.cellWidth*0.9f); 
             fbpic._Sprite.height = Mathf.FloorToInt(_GridProfilePic.cellHeight*0.9f);

             fbProfilePic.name = "FBPic";
             // OnProfilePicSelected recognises the Facebook tile by the name "FBPic".
             EventDelegate.Set(fbProfilePic.GetComponent<UIButton>().onClick, () => { OnProfilePicSelected(); });
        }
	// The bundle load starts whether or not Facebook is logged in.
	ResourceManager.Load("avatars", OnResourceLoaded, ResourceManager.ResourceType.AssetBundle);
    }

    void OnFBProfilePicLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inUserData)
    {
        Debug.LogError("OnFBProfilePicLoaded");
        if(inEvent == ResourceEvent.COMPLETE)
        {
            UIProfilePic uiProfile = inUserData as UIProfilePic;
            uiProfile._Texture.mainTexture = inObject as Texture;
        }
    }

    void OnResourceLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            AssetBundle asset = inObject as AssetBundle;
            Texture[] textures = asset.LoadAllAssets<Texture>();
            for (int i=0; i<textures.Length;i++)
            {
                var profilePic = Utilities.AddChild(_GridProfilePic.transform, _PFProfilePic);
                UIProfilePic uiProfilePic = profilePic.GetComponent<UIProfilePic>();
                uiProfilePic._Texture.mainTexture = textures[i];
                // The texture name becomes the tile name, and that name is what gets stored as the
                // equipped avatar.
                profilePic.name = textures[i].name;

                uiProfilePic._Sprite.width = Mathf.FloorToInt(_GridProfilePic.cellWidth*0.9f); 
                uiProfilePic._Sprite.height = Mathf.FloorToInt(_GridProfilePic.cellHeight*0.9f);

                EventDelegate.Set(profilePic.GetComponent<UIButton>().onClick, () => { OnProfilePicSelected(); });
            }

            _GridProfilePic.onReposition += OnGridReposition;
            _GridProfilePic.Reposition();
        }
    }

    void OnProfilePicSelected()
    {
        if (UserData.pInstance != null)
        {
            // UIButton.current is the button whose onClick is running, so the clicked tile's name
            // picks the choice.
            if(UIButton.current.name == "FBPic")
            {
                UserData.pPlayer.useFBAvatar = true;
            }
            else
            {
                UserData.pPlayer.useFBAvatar = false;
				if(UserData.pPlayer.equippedItems[GameItem.ItemType.Avatar] != UIButton.current.name)
					mIsAnyThingChangedForProfilePic = true;
                UserData.pPlayer.SetEquippedItem(GameItem.ItemType.Avatar, UIButton.current.name);
            }
        }
    }

    void OnWebServiceResult(bool status)
    {
        // The Unity object check skips the refresh when the panel was destroyed before the web
        // call returned.
        if (this && status)
        {
            _UIProfile.ChangeProfilePic();
        }
    }
    
    void OnChangeUserDetails(bool status)
    {
        if (this && status)
        {
            _UIProfile.ChangeProfilePic();
        }
    }

    void OnGridReposition()
    {
        // With three tiles or fewer, which is one row, the content is centred. More tiles are
        // pinned to the top.
        if (_GridProfilePic.transform.childCount <= 3)
        {
            _ScrollView_ProfilePic.contentPivot = UIWidget.Pivot.Center;
        }
        else
        {
            _ScrollView_ProfilePic.contentPivot = UIWidget.Pivot.Top;
        }
        _ScrollView_ProfilePic.ResetPosition();
    }

    public SelneRa.UI.UIProfilePictureBase.Facebook.PictureType _FBPicType = SelneRa.UI.UIProfilePictureBase.Facebook.PictureType.large;
}
