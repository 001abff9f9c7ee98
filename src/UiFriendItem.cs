/*
 * Builds and updates one row of a friends list from either of two kinds of player data. Init fills
 * the row from a CGPlayerInfo and InitGS from a RemotePlayerData, and the name and country are
 * filled only after the picture loads when _ShowLoadingGear is set. Edit mode decides which of the
 * block, unblock and challenge buttons show, and the block handlers run Init again to redraw the
 * row. Reset clears the row and hides its container so that it can be reused.
 */
using UnityEngine;
using System;
using SelneRa.UI;
using System.Collections;
using SelneRa;
using SelneRa.Facebook;
using BRADADEX.WebService;
using BRADADEX;

public class UiFriendItem : MonoBehaviour
{
    public UISprite   _BkgSprite;
	public UISprite   _InActiveSprite;
	public UISprite   _OnlineSprite;
	public UILabel    _Name;
	public UILabel    _Wins;
	public UILabel    _Losses;
    public UILabel    _Ties;
    public UILabel    _BuddyCode;
    public GameObject _Container;
    public GameObject _GapWidget;
    public UITexture  _CountryFlag;
    public UITexture  _Icon;
	public GameObject _BlockBtn;
	public GameObject _UnblockBtn;
	public UIButton   _ChallengeBtn;
	public UiAddFriends _AddFriends;
	public bool		  _ShowLoadingGear;
	public GameObject _LoadingGear;
	public UILabel _LastSeen;
    public UITable _Table;

	/// <summary>
	/// Set by Init and cleared by Reset; EnableEditMode and ShowStats read it without a null check,
	/// so they need a row set up by Init.
	/// </summary>
	private CGPlayerInfo mFriendInfo;
	/// <summary>
	/// Kept between Init calls, so a row redrawn while editing still hides its challenge button.
	/// </summary>
	private bool 		mEditing;
    public string _OnlineSpriteName = "OnlineIcon";
    public string _OfflineSpriteName = "OfflineIcon";
    public string _BusySpriteName = "BusyIcon";
	public Color  _BkgOnlineColor = Color.blue;
	public Color  _BkgOfflineColor = Color.grey;
	public Color  _BkgBlockedColor = Color.grey;
	/// <summary>
	/// Set by InitGS. Reset does not clear it, so a reused row that once had remote data still
	/// takes the remote branch in OnPicLoaded.
	/// </summary>
	private RemotePlayerData mFriendInfoGS;

	//Property
	/// <summary>
	/// Gets the CGPlayerInfo.
	/// </summary>
	/// <value>The p friend info.</value>
	public CGPlayerInfo	 pFriendInfo
	{
		get{return mFriendInfo;}
	}

	/// <summary>
	/// Gets the Friend info from GameSparks.
	/// </summary>
	/// <value>The p friend info GS.</value>
	public RemotePlayerData	 pFriendInfoGS
	{
		get{return mFriendInfoGS;}
	}

    /// <summary>
    /// id only names the GameObject while friendInfo is null; for a real friend the name is
    /// replaced below by UUID-buddycode.
    /// </summary>
    public void Init(CGPlayerInfo friendInfo, int id = 0) {
        gameObject.name = id.ToString();

        SetContainerState(friendInfo != null);

        if (friendInfo != null) {
            mFriendInfo = friendInfo;				

            if (_LastSeen != null) {

                TimeSpan ts = ServerTime.pCurrentTime - friendInfo._LastCheckinTime;				

                // TimeSpan.Hours and Minutes are components and not totals, so the branches go
                // from largest to smallest. 26 hours gives Days 1 and "1 day", 90 minutes gives
                // Hours 1 and the "1_hour" key, 5 minutes gives "5 mins" and 45 seconds gives "45
                // seconds".
                if (ts.Days >= 1) {
                    _LastSeen.text = string.Format(Localization.Get("last_seen"), ts.Days + " " +
                        Localization.Get((ts.Days == 1) ? ("day") : ("days")));
                } else if (ts.Hours > 1) {
                    _LastSeen.text = string.Format(Localization.Get("last_seen"), ts.Hours + " " +
                        Localization.Get("hours"));
                } else if (ts.Hours == 1) {
                    _LastSeen.text = string.Format(Localization.Get("last_seen"), Localization.Get("1_hour"));
                } else if (ts.Minutes >= 1) {
                    _LastSeen.text = string.Format(Localization.Get("last_seen"), ts.Minutes + " " +
                        Localization.Get((ts.Minutes == 1) ? ("min") : ("mins")));
                } else {
                    _LastSeen.text = string.Format(Localization.Get("last_seen"), ts.Seconds + " " +
                        Localization.Get((ts.Seconds == 1) ? ("sec") : ("seconds")));
                }
            }

            if (_OnlineSprite != null) {
                // Busy is tested before online, so a busy player who is also online shows the busy
                // icon. Both states hide the last-seen label.
                if (mFriendInfo._IsBusy) {
                    _OnlineSprite.spriteName = _BusySpriteName;
                    _LastSeen.gameObject.SetActive(false);
                }
                else if (mFriendInfo._IsOnline) {
                    _OnlineSprite.spriteName = _OnlineSpriteName;
                    _LastSeen.gameObject.SetActive(false);
                }
                else {
                    _OnlineSprite.spriteName = _OfflineSpriteName;
                    _LastSeen.gameObject.SetActive(true);
                }
            }

            if (_BkgSprite != null) {
                // Blocked takes precedence over online. A blocked friend who is online gets
                // _BkgBlockedColor, and an unblocked online friend gets _BkgOnlineColor.
                _BkgSprite.color = (mFriendInfo.pIsBlocked ? _BkgBlockedColor : (mFriendInfo._IsOnline ? _BkgOnlineColor : _BkgOfflineColor));
            }

			if (_ChallengeBtn != null) {
				// If player is there in the blocked list hide the challenge button
				if (mFriendInfo.pIsBlocked) {
					_ChallengeBtn.gameObject.SetActive(false);
				} else {
					_ChallengeBtn.gameObject.SetActive(!mEditing);
				}
			}
            // The UIProfilePicture2D on _Icon loads the picture from the UserID set below. The
            // OnPicLoaded handler is attached before UpdatePicture is called.
            UIProfilePicture2D pic = _Icon.GetComponent<UIProfilePicture2D>();

			if (_LoadingGear != null) {		// Reset
				_LoadingGear.transform.localRotation = Quaternion.identity;
				_LoadingGear.SetActive(_ShowLoadingGear);
			}

            // With the gear shown, name and country wait for OnPicLoaded. Without it they are
            // filled at once.
            if (_ShowLoadingGear) {
                pic.OnPicLoaded += OnPicLoaded;
            }
            else {
                SetPlayerNameAndCountry();
            }

			pic.UserID = friendInfo._UUID;
			pic.UpdatePicture();

            gameObject.name = friendInfo._UUID + "-" + friendInfo._BuddyCode;
			
            if (_BuddyCode != null) {
				_BuddyCode.text = friendInfo._BuddyCode;
			}

            // Wins, losses and ties come from PWFStats saved under this friend's UUID.
            ShowStats();

			if( _Table != null ) {
				// Child visibility changed above, so the table lays its children out again.
				_Table.Reposition();
			}
        }
    }

    private void SetPlayerNameAndCountry() {
        _Name.text = mFriendInfo.Name;
        if (_CountryFlag != null) {
            _CountryFlag.gameObject.SetActive(true);
            _CountryFlag.mainTexture = UserData.GetCountryFlag(mFriendInfo._Country);
        }
    }


    /// <summary>
    /// The container and the gap widget always take opposite states. true shows the friend content
    /// and false shows only the gap.
    /// </summary>
    void SetContainerState(bool inStatus)
    {
        if (_Container != null)
        {
            _Container.SetActive(inStatus);
        }

        if (_GapWidget != null)
        {
            _GapWidget.SetActive(!inStatus);
        }
    }
	
	private void OnPicLoaded()
	{
		Debug.Log("Hiding _LoadingGear");
		// Reads _LoadingGear without a null check, so any row that gets this callback needs the
		// gear assigned. A row set up by Init has player info and no remote player data.
		_LoadingGear.SetActive(false);
		// The remote data wins whenever it is set, even on a row that was last filled by Init.
		if (mFriendInfoGS != null)
			SetPlayerNameAndCountryGS();
		else
			SetPlayerNameAndCountry();
	}
    
	public void EnableEditMode(bool isEditMode) {
		mEditing = isEditMode;
		// Blocked, editing: only unblock shows. Unblocked, editing: only block shows. Not editing:
		// neither shows, and challenge shows unless the friend is blocked.
		_BlockBtn.SetActive(mEditing && !mFriendInfo.pIsBlocked);
		_UnblockBtn.SetActive(mEditing && mFriendInfo.pIsBlocked);
		_ChallengeBtn.gameObject.SetActive(!mEditing && !mFriendInfo.pIsBlocked);
    }

    public void OnClickChallenge() {
		// The random-player flag is true when the row's buddy code is not a known friend. The row
		// itself is then handed to the play-with-friends screen.
		SelneRa.Gameplay.Achievements.CGAchievementManager._IsRandomPlayer = !FriendManager.IsFriendByBuddyCode(mFriendInfoGS.buddyCode);
		GuiSingleton<UiPlayWithFriends>.Instance.OnChallengeFriendsGS(this);            
    }

    public void OnClickBlock() {
        // A row set up by InitGS has no player info; it is blocked by its player id.
        UserData.UpdateBlockedList(mFriendInfo != null ? mFriendInfo._UUID : mFriendInfoGS.playerId, true);
        // The buttons are swapped at once rather than read back from the blocked list.
        _BlockBtn.SetActive(false);
        _UnblockBtn.SetActive(true);
		// Init runs again so that the background color and the challenge button are redrawn from
		// pIsBlocked. A remote-only row skips this.
		if (mFriendInfo != null) Init(mFriendInfo);
    }

    public void OnClickUnblock() {
        UserData.UpdateBlockedList(mFriendInfo != null ? mFriendInfo._UUID : mFriendInfoGS.playerId, false);
        _BlockBtn.SetActive(true);
        _UnblockBtn.SetActive(false);
		if (mFriendInfo != null) Init(mFriendInfo);
    }

    public void OnClickShowProfile() {
        if (mFriendInfo != null) {
            // Only rows set up by Init open a profile.
            UiProfile.ShowUi(mFriendInfo._UUID);
        }
    }

    /// <summary>
    /// Returns the row to its empty state. The icon texture, player info, flag, challenge button
    /// and last-seen label are cleared or hidden, and the gap widget is shown.
    /// </summary>
    public void Reset() {
        if (_Icon != null) {
            _Icon.mainTexture = null;
        }

        SetContainerState(false);
        mFriendInfo = null;
        if (_CountryFlag != null) {
            _CountryFlag.gameObject.SetActive(false);
        }

        if (_ChallengeBtn != null) {
            _ChallengeBtn.gameObject.SetActive(false);
        }

        if (_LastSeen != null) {
            _LastSeen.gameObject.SetActive(false);
        }
    }

    void ShowStats() {
        PWFStats stats = PWFStats.Load(mFriendInfo._UUID);
        if (stats != null) {
    	    if (_Wins != null) {
                _Wins.text = stats.Wins.ToString();
            }
    	    if (_Losses != null) {
                _Losses.text = stats.Losses.ToString();
            }
    	    if (_Ties != null) {
                _Ties.text = stats.Draws.ToString();
            }
        }
        else {
            // With no stats saved, the labels keep whatever text they held before.
            Debug.LogError("No stats available for : " + mFriendInfo._UUID);
        }
    }

	/// <summary>
	/// Enables the edit mode setting block/unblock visible.
	/// </summary>
	/// <param name="isEditMode">If set to <c>true</c> is edit mode.</param>
	public void EnableEditModeGS(bool isEditMode) {
		mEditing = isEditMode;
	    // Unlike EnableEditMode, this consults no blocked state, so block and unblock show
	    // together while editing.
	    _BlockBtn.SetActive(mEditing);
		_UnblockBtn.SetActive(mEditing);
		_ChallengeBtn.gameObject.SetActive(!mEditing);
	}

	/// <summary>
	/// Sets the name and country, and country flag for the user from his/her remote profile.
	/// </summary>
	private void SetPlayerNameAndCountryGS()
	{
		_Name.text = mFriendInfoGS.displayName;
		if (_CountryFlag != null)
		{
			_CountryFlag.gameObject.SetActive(true);
			_CountryFlag.mainTexture = UserData.GetCountryFlag(mFriendInfoGS.countryCode);
		}
	}
	/// <summary>
	/// Raises the profile pic loaded GS event.
	/// </summary>
	/// <param name="inEvent">In event.</param>
	/// <param name="inURL">In URL.</param>
	/// <param name="inObject">In object.</param>
	/// <param name="inUserData">In user data.</param>
	private void OnProfilePicLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData) 
	{
		// Only a completed load hides the gear and sets the texture. Any other event leaves the
		// gear as it is.
		if (inEvent == ResourceEvent.COMPLETE)
		{
			OnPicLoaded();
			_Icon.mainTexture = (inObject as Texture);
		}
	}

	/// <summary>
	/// Loads the fb profile pic.
	/// </summary>
	/// <returns>The fb profile pic.</returns>
	/// <param name="fbId">User's Facebook Unique Id </param>
	private IEnumerator loadFbProfilePic(string fbId)
	{
		WWW	www = new WWW("https://graph.facebook.com/" + fbId + "/picture?type=large");
		yield return www;
		_Icon.mainTexture = www.texture;
		OnPicLoaded();
	}

	/// <summary>
	/// Init the specified base information and id.
	/// </summary>
	/// <param name="friendInfo">Friend info.</param>
	/// <param name="id">Identifier.</param>
	public void InitGS(RemotePlayerData friendInfo, int id = 0) {
		gameObject.name = id.ToString();
		
		// A row whose displayName is null is hidden behind its gap widget and keeps none of the
		// data.
		SetContainerState(friendInfo.displayName != null);
		
		if (friendInfo.displayName != null) {
			mFriendInfoGS = friendInfo;				
			
			if (_LastSeen != null) {
				
				// The subtraction gives a TimeSpan that the same branches as in Init turn into
				// days, hours, minutes or seconds.
				TimeSpan ts = SelneRa.ServerTime.pCurrentTime - new DateTime(friendInfo.lastSeen);	// convert lastSeen which is ticks since then to DateTime
				
				if (ts.Days >= 1) {
					_LastSeen.text = string.Format(Localization.Get("last_seen"), ts.Days + " " +
					                               Localization.Get((ts.Days == 1) ? ("day") : ("days")));
				} else if (ts.Hours > 1) {
					_LastSeen.text = string.Format(Localization.Get("last_seen"), ts.Hours + " " +
					                               Localization.Get("hours"));
				} else if (ts.Hours == 1) {
					_LastSeen.text = string.Format(Localization.Get("last_seen"), Localization.Get("1_hour"));
				} else if (ts.Minutes >= 1) {
					_LastSeen.text = string.Format(Localization.Get("last_seen"), ts.Minutes + " " +
					                               Localization.Get((ts.Minutes == 1) ? ("min") : ("mins")));
				} else {
					_LastSeen.text = string.Format(Localization.Get("last_seen"), ts.Seconds + " " +
					                               Localization.Get((ts.Seconds == 1) ? ("sec") : ("seconds")));
				}
			}
			
			if (_OnlineSprite != null) {
				// Remote data has no busy state here, so only online and offline icons are used.
				if (mFriendInfoGS.isOnline) {
					_OnlineSprite.spriteName = _OnlineSpriteName;
					_LastSeen.gameObject.SetActive(false);
				}
				else {
					_OnlineSprite.spriteName = _OfflineSpriteName;
					_LastSeen.gameObject.SetActive(true);
				}
			}
			
			if (_BkgSprite != null) {
				// There is no blocked color for remote rows, only online or offline.
				_BkgSprite.color = (mFriendInfoGS.isOnline ? _BkgOnlineColor : _BkgOfflineColor);
			}

			UIProfilePicture2D pic = _Icon.GetComponent<UIProfilePicture2D>();
			
			if (_LoadingGear != null) {		// Reset
				_LoadingGear.transform.localRotation = Quaternion.identity;
				_LoadingGear.SetActive(_ShowLoadingGear);
			}
			
			// The picture for this row is loaded below by a coroutine or by ResourceManager, and
			// both paths end in OnPicLoaded.
			if (_ShowLoadingGear) {
				pic.OnPicLoaded += OnPicLoaded;
			}
			else {
				SetPlayerNameAndCountryGS();
			}
			SetPlayerNameAndCountryGS();
			gameObject.name = friendInfo.playerId + "-" + friendInfo.buddyCode;
			
			if (_BuddyCode != null) {
				_BuddyCode.text = friendInfo.buddyCode;
			}
			
			/// Load the profile pic
			if( mFriendInfoGS.useFBAvatar.HasValue)
			{
				//Use Facebook avatar
				if(mFriendInfoGS.useFBAvatar.Value)
				{
					// A null useFBAvatar is handled the same way as false and loads the equipped
					// avatar resource.
					StartCoroutine(loadFbProfilePic(mFriendInfoGS.playerId));
				}
				else
				{
					// Gets the User Profile Picture
					ResourceManager.Load("avatars/"+mFriendInfoGS.equippedItems[GameItem.ItemType.Avatar], OnProfilePicLoaded, ResourceManager.ResourceType.Object);
				}
			}
			else
			{
				/// Gets the User Profile Picture
				ResourceManager.Load("avatars/"+mFriendInfoGS.equippedItems[GameItem.ItemType.Avatar], OnProfilePicLoaded, ResourceManager.ResourceType.Object);
			}
			
			if( _Table != null ) {
				// Sizes and visibility changed, so the table is laid out again.
				_Table.Reposition();
			}
		}	
	}
}
