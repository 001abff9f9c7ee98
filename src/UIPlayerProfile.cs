/*
 * Shows a player's profile panel, for either the local player or another player, and keeps one
 * shared instance that the static Show overloads drive. ShowProfile sends a PlayerData to the
 * nested BasicInfo and Stats helpers, the medal and level widgets and the country-flag loader,
 * then turns the local-only buttons on or off. The other player's data and picture are kept in
 * static fields so the panel can reopen that same profile after the ball detail popup closes.
 * Facebook login, achievement counts and name edits come back through callbacks and event handlers
 * that update the open panel.
 */
using System;
using SelneRa;
using SelneRa.Facebook;
using BRADADEX;
using BRADADEX.WebService;
using UnityEngine;
using SelneRa.Gameplay.Achievements;
using SelneRa.UI;
using GameSparks.Core;


public class UIPlayerProfile : GuiPanel , ISetter
{
    #region  Singletone
    /// <summary>
    /// Assigned in Start, so both Show overloads do nothing until Start has run on the scene
    /// instance.
    /// </summary>
    static UIPlayerProfile mInstance = null;
    #endregion
    #region UIComponents
 [SerializeField]
 UILabel mAchievementCount;

 [SerializeField]
 GameObject mAchivementParent;
 [SerializeField]
 UIButton mEditButton;

 [SerializeField]
 UITexture mFlagTexture;

 [SerializeField]
 [Tooltip("Basic info of player, such as players name, current tier")]
 BasicInfo mBasicInfo;

 [SerializeField]
 [Tooltip("Players game stats")]
 Stats mStats;

 [SerializeField]
 PlayerMedalsUpdater mMedalsUpdater;

 [SerializeField]
 UIPlayerLevel mPlayerLevelUpdater;

 [SerializeField] UIButton mFacebookConnectBtn;

 [SerializeField] GameObject mSettingsButton;

 /// <summary>
 /// Set when the login starts from this panel's button, so LoginResult shows the connected message
 /// and asks for Facebook user data only for logins started here.
 /// </summary>
 bool mFacebookClickNotifiedFromThisBehaviour = false;
    #endregion

 #region SerializableClass

 /// <summary>
 /// Fills the stats labels from a PlayerData and remembers which player and ball were shown, so
 /// OnFavouriteBallClicked can open that ball's details. Every label is optional and skipped when
 /// unassigned.
 /// </summary>
 [Serializable]
 public class Stats
 {
        #region UIComponents
  [SerializeField] UILabel mMatchesPlayed;
  [SerializeField] UILabel mTrophiesEarned;
  [SerializeField] UILabel mTotalGoals;
  [SerializeField] UILabel mShotAccuracy;
  [SerializeField] UILabel mSoccerBallsUnlocked;
  [SerializeField] UILabel mMatchesWon;
  [SerializeField] UILabel mMaxStadiumTier;
  [SerializeField] UILabel mGoalsBlocked;
  [SerializeField] UITexture mFavoriteBall;
        #endregion

        #region Variables
  PlayerData mPlayerData;
  string mBallKey = "";
        #endregion

        #region Properties
  public string pBallKey { get { return mBallKey; } }
  public PlayerData pPlayerData { get { return mPlayerData; } }
        #endregion

        #region Methods
  public void ShowStatus(PlayerData player)
  {
      // Kept even when the favourite ball texture is unassigned, because OnFavouriteBallClicked
      // reads the player id and public data from it.
      mPlayerData = player;
   if (mMatchesPlayed != null)
    mMatchesPlayed.text = player.totalMatches.ToString();

   if (mTrophiesEarned != null)
    mTrophiesEarned.text = player.totalMedalsEarned.ToString();

   if (mTotalGoals != null) {
    mTotalGoals.text = player.totalGoals.ToString();
   }

   if (mShotAccuracy != null) {
    // The integer goal count is cast to float before dividing. For example, 3 goals from 4 shots
    // gives 0.75, which becomes "75.0%". With zero shots the accuracy is 0 and the label reads
    // "0.0%".
    var accuracy = player.totalShots > 0 ? (float) player.totalGoals/player.totalShots : 0;
    accuracy *= 100;
    mShotAccuracy.text = accuracy.ToString("0.0") + "%";
   }

   if (mSoccerBallsUnlocked != null)
    mSoccerBallsUnlocked.text = player.totalBallsUnlocked.ToString();

   if (mMatchesWon != null)
    mMatchesWon.text = player.totalMatchesWon.ToString();

   if (mMaxStadiumTier != null) {
    // Shows the larger of the two tiers. For example, maxTierReached 3 and arenaTier 5 gives "5".
    mMaxStadiumTier.text = player.maxTierReached <= player.arenaTier ? player.arenaTier.ToString() : player.maxTierReached.ToString();
   }
   if (mGoalsBlocked != null)
    mGoalsBlocked.text = player.totalGoalsBlocked.ToString();
   if (mFavoriteBall != null)
   {
    // Uses the ball stored in the player's public data if there is one, and otherwise the first
    // loadout entry.
    if (player.publicData != null && player.publicData.ContainsKey("FAVORITE_BALL"))
    {
        mBallKey = (string)player.publicData["FAVORITE_BALL"];
    }
    else
    {
        mBallKey = player.loadout[0];
    }
    // The preview image loads only when the catalog knows the key, so an unknown ball leaves the
    // previous texture on screen.
    if (GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.gameItems != null && GSConfiguration.mCatalog.gameItems.ContainsKey(mBallKey))
     ResourceManager.Load(GSConfiguration.mCatalog.gameItems[mBallKey].previewImgId, OnFavoriteBallLoad);
   }
  }
        #endregion

        #region Methods

  void OnFavoriteBallLoad(ResourceEvent resourceEvent, string url, object texture, object userData)
  {
   // Both a failed load and a result that is not a Texture leave the current texture unchanged.
   if (resourceEvent == ResourceEvent.COMPLETE && texture is Texture)
    mFavoriteBall.mainTexture = (Texture) texture;
  }
        #endregion
 }

 /// <summary>
 /// Fills the name, tier label, arena icon and profile picture. Each widget is optional.
 /// </summary>
 [Serializable]
 public class BasicInfo
 {
        #region UIComponents
  [SerializeField] UILabel _Name;
  [SerializeField] UIProfilePictureBase mProfilePic;
  [SerializeField] UILabel mCurrentTier;
  [SerializeField] UITexture mArena;
        #endregion // UIComponents

        #region Methods
  public void ShowInfo(PlayerData player, bool downloadPic)
  {
   SetDisplayName(player.displayName);

   if (mCurrentTier)
   {
                // The tier is 1-based against the Stage enum: tier 1 maps to the Stage member with
                // value 0. The enum member's name is used as the localization key.
                mCurrentTier.text = Localization.Get(((Stage)(player.arenaTier - 1)).ToString());
   }
            if (mArena)
            {
                // The same Stage name also makes the icon path, for example "stadiumtiericons/"
                // followed by the member name.
                string stadiumName = ((Stage)(player.arenaTier - 1)).ToString();
                string text = "stadiumtiericons/" + stadiumName;
                ResourceManager.Load(text, OnArenaIconLoaded, ResourceManager.ResourceType.Object);
            }

   if (mProfilePic)
   {
    // Compares references, so only the exact UserData.pPlayer instance counts as the local player
    // and refreshes its own picture. Another player's picture is downloaded only when downloadPic
    // is true.
    if (player == UserData.pPlayer)
            mProfilePic.UpdatePicture();
    else if (downloadPic)
    {
        GSProfileImageInterface.Download(player.lastUploadId, (playerPic) =>
            {
                mProfilePic.SetTexture(playerPic);
            });
    }
   }
  }

  public void SetDisplayName(string displayName) {
   if (_Name != null) {
    _Name.text = displayName;
   }
  }

  public void SetPicture(Texture pic)
  {
   if(mProfilePic)
    mProfilePic.SetTexture(pic);
  }

        #region Event Handling
		
		void OnArenaIconLoaded(ResourceEvent resourceEvent, string assetPath, object asset, object userData)
        {
            if (resourceEvent == ResourceEvent.COMPLETE)
            {
                if (mArena != null && asset is Texture)
                {
                    mArena.mainTexture = asset as Texture;
                }
            }
        }
        #endregion // Event Handling

        #endregion // Methods
 }
 #endregion // SerializableClass

 #region Methods

 #region Static
 /// <summary>
 /// Filled by Show(player, pic) so HandleBallDetailsClosed can reopen the same other player's
 /// profile. A null mOtherPlayerData means the local profile is reopened.
 /// </summary>
 static Texture mOtherPlayerPic = null;
 static PlayerData mOtherPlayerData = null;

 #endregion
 public static void Show()
 {
  // Activates the panel, makes it the exclusive GUI panel, then fills it with the local player's
  // data.
  if (UIPlayerProfile.pInstance)
  {
   mInstance.gameObject.SetActive(true);
   CGUI.SetExclusive(mInstance);
   mInstance.ShowProfile(UserData.pPlayer,false);
  }
 }
 public static UIPlayerProfile pInstance
 {
  get
  {
   return mInstance;
  }
 }

 /// <summary>
 /// The player and picture are stored before the instance check, so they are kept even when no
 /// panel exists yet. The picture is set after ShowProfile so it replaces what BasicInfo showed.
 /// </summary>
 public static void Show(PlayerData player, Texture playerPic)
 {
     mOtherPlayerData = player;
     mOtherPlayerPic = playerPic;
  if (UIPlayerProfile.pInstance)
  {
   mInstance.gameObject.SetActive(true);
   CGUI.SetExclusive(mInstance);
   mInstance.ShowProfile(player,false);
   mInstance.SetProfilePic(playerPic);
  }
 }

 public void OnClickClose()
 {
  Hide(true);
 }

 protected override void OnHidden()
 {
  base.OnHidden();
  // Clears the stored other-player data, so a later close of the ball detail popup reopens the
  // local profile.
  UserNotifyManager.pInstance.DisableShowiningPopup();
  mOtherPlayerData = null;
  mOtherPlayerData = null;
 }

 public void OnShowAchievement()
 {
            gameObject.SetActive(false);
     CGAchievementManager.pInstance.HandleOnAchievementClick(this);
 }

 public void RefreshAchievementNotificationCount()
 {
        int count = 0;
        if (UserData.pPlayer != null)
        {
            count = UserData.pPlayer.GetNumberOfAchievementsUnlocked();
        }

  // A count of zero hides the whole badge instead of showing "0".
  if (count != 0)
  {
   mAchievementCount.text = (count).ToString();;
            mAchivementParent.SetActive(true);
  }
  else
  {
   mAchivementParent.SetActive(false);
  }
 }

 public void OnClickSettings()
 {
  BRADADEX.UI.SettingsPanel.ShowSettingsPanel();
 }


 public void OnFBLoginClick()
 {
        // With no connection, a popup is shown and no login is tried.
        if (!ConnectivityMonitor.pIsInternetAvailable)
        {
            GuiManager.ShowNoInternetPopUp(null,true);
            return;
        }

        UiLoadingCursor.Show(true);
        mFacebookClickNotifiedFromThisBehaviour = true;
  // Removing the handler before adding it keeps it subscribed only once, even though Start also
  // subscribes it and repeated clicks would add it again.
  FacebookManager.Instance.OnLogin -= LoginResult;
  FacebookManager.Instance.OnLogin += LoginResult;
  FacebookManager.Instance.Login(null);
 }  

 
 public void OnEditButtonClicked()
 {
            UiPlayerNamePopup.ShowUi(this);
 }

    /// <summary>
    /// Callback from UiPlayerNamePopup after a successful rename. Values that are not strings are
    /// ignored.
    /// </summary>
    public void Set(object obj)
    {
        if(obj is string)
        {
            OnNameChanged(obj as string);
        }
    }

    public void OnFavouriteBallClicked()
    {
        // For the local player the level comes from the inventory, shifted down by one. Another
        // player's level comes from "favoriteBallLevel" in their public data, or 0 if it is
        // missing. Every path shows the card as LOCKEDBALLS.
        if (mStats.pPlayerData.playerId == UserData.pPlayer.playerId)
        {
            UIBallDetailPopup._CardType = UICard.CardName.LOCKEDBALLS; // dont allow upgrade or purchase from player profile.
            UIBallDetailPopup.ShowUi(GSConfiguration.mCatalog.gameItems[mStats.pBallKey]._id, UserData.pPlayer.inventory[mStats.pBallKey].level - 1);
        }
        else
        {
            UIBallDetailPopup._CardType = UICard.CardName.LOCKEDBALLS; // dont allow upgrade or purchase from player profile.

            if (mStats.pPlayerData.publicData != null && mStats.pPlayerData.publicData.ContainsKey("favoriteBallLevel"))
                UIBallDetailPopup.ShowUi(GSConfiguration.mCatalog.gameItems[mStats.pBallKey]._id, (int) mStats.pPlayerData.publicData["favoriteBallLevel"]);
            else
                UIBallDetailPopup.ShowUi(GSConfiguration.mCatalog.gameItems[mStats.pBallKey]._id, 0);  /// default first level is 0 only
        }

        // The profile hides itself while the popup is open. HandleBallDetailsClosed brings it back
        // and removes itself from the event, so it runs once per click.
        UIBallDetailPopup.OnClosePopUp += HandleBallDetailsClosed;
        Hide();
    }

 void HandleBallDetailsClosed()
 {
     if (mOtherPlayerData == null)// means we are in our own profile 
         Show();
     else
         Show(mOtherPlayerData, mOtherPlayerPic);

     UIBallDetailPopup.OnClosePopUp -= HandleBallDetailsClosed;
 }

 void OnEnable () 
        {
  UpdateFacebookButtonState();
 }
 /// <summary>
 /// Registers the singleton and starts the panel hidden. The login and account-link handlers are
 /// subscribed here because they must be in place before any profile is shown.
 /// </summary>
 void Start()
 {
  mInstance = this;
  gameObject.SetActive(false);
  CGUI.RemoveExclusive(this);
  FacebookManager.Instance.OnLogin += LoginResult;
  UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;
 }

 /// <summary>
 /// A one-shot handler that removes itself, clears the loading cursor and redraws the local profile
 /// with the linked account's data.
 /// </summary>
 void OnFacebookLinkedWithGamesparks()
 {
  UserData.OnFacebookLinkedWithGamesparks -= OnFacebookLinkedWithGamesparks;
        UiLoadingCursor.Show(false);
  ShowProfile(UserData.pPlayer,false);
 }

 void ShowProfile(PlayerData player, bool downloadPic)
 {
  if (mBasicInfo != null)
   mBasicInfo.ShowInfo(player,downloadPic);
  if (mStats != null)
   mStats.ShowStatus(player);

  if (mMedalsUpdater != null)
   mMedalsUpdater.UpdateMedals(player.medals);

  // Reference equality again: any copy of the local player's data other than UserData.pPlayer is
  // treated as another player.
  bool localPlayerStatus = player == UserData.pPlayer;

  if (mPlayerLevelUpdater != null)
  {
    mPlayerLevelUpdater.SetProgressStatus(localPlayerStatus);
    // The local player's level progress is refreshed, while another player shows only their stored
    // level.
    if (localPlayerStatus)
    {
        mPlayerLevelUpdater.UpdateProgress(false);
    }
    else
    {
        mPlayerLevelUpdater.SetCurrentLevel(player.level);
    }

  }
  // The country code goes through as user data so OnFlagLoaded can unload the exact same path.
  ResourceManager.Load("countryflags/" + player.countryCode, OnFlagLoaded, ResourceManager.ResourceType.Object, player.countryCode);
  SetupLocalPlayerButtonStatus(localPlayerStatus);
 }

 void SetProfilePic(Texture pic)
 {
  if(mBasicInfo != null)
   mBasicInfo.SetPicture(pic);
 }

 void SetupLocalPlayerButtonStatus(bool localPlayer)
 {
  if (mAchivementParent != null && mAchivementParent.transform.parent)
  {
            // Hides the parent of the achievement badge, which removes the whole achievement entry
            // point when viewing another player.
            mAchivementParent.transform.parent.gameObject.SetActive(localPlayer);
  }
  if (mFacebookConnectBtn != null)
  {
            // Facebook connect is offered only on the local profile and only while not logged in.
            mFacebookConnectBtn.gameObject.SetActive(localPlayer && (FacebookManager.pIsLoggedIn == false));
  }
  if (mSettingsButton != null)
  {
            // Settings are hidden whenever a UiOneVsOnePostMatch instance exists.
            mSettingsButton.SetActive(localPlayer && GuiSingleton<UiOneVsOnePostMatch>.Instance == null);
  }
  if (localPlayer)
  {
                // Editing is allowed only when canChangeDisplayName is explicitly true and
                // Facebook is not logged in. A null value hides the button.
                if (UserData.pPlayer.canChangeDisplayName != null)
      {
       if (UserData.pPlayer.canChangeDisplayName.Value && FacebookManager.pIsLoggedIn == false)
        SetEditNameButtonStatus(true);
       else
        SetEditNameButtonStatus(false);
      }
      else
       SetEditNameButtonStatus(false);

            SetAchievementCount();
  }
  else
  {
   SetEditNameButtonStatus(false);
  }
 }

 void SetEditNameButtonStatus(bool status)
 {
  if (mEditButton != null)
   mEditButton.gameObject.SetActive(status);
 }

 void SetAchievementCount()
 {
  // When progress has not been loaded yet, it is fetched first and the badge is refreshed in the
  // callback. Otherwise the badge is refreshed at once.
  if (UserData.pPlayer.achievementProgress == null)
  {
            UiLoadingCursor.Show(true);
    AchievementProgress.GetAchievementProgress(OnAchievementProgressRecieved);
  }
  else
  {
   mInstance.RefreshAchievementNotificationCount();
  }
 }

 void OnAchievementProgressRecieved(bool sucess)
 {
        UiLoadingCursor.Show(false);
        // On failure only the cursor is cleared, so the badge keeps its previous state.
        if (!sucess)
  {
   return;
  }
  mInstance.RefreshAchievementNotificationCount();
 }

 void OnFlagLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserData) //Icon Loading Callback
 {
  if (inEvent == ResourceEvent.COMPLETE && mFlagTexture != null)
  {
   mFlagTexture.mainTexture = (Texture)inObject;
  }
  // The flag is unloaded after its texture is assigned, whether or not the load succeeded.
  string countryCode = (string)inUserData;
  ResourceManager.Unload("countryflags/" + countryCode);
 }

    /// <summary>
    /// Deactivates the object only. Unlike the inherited Hide(true), it does not go through the
    /// panel's own hide path.
    /// </summary>
    private void Hide()
    {
        gameObject.SetActive(false);
    }

    void LoginResult(bool result)
    {
      UiLoadingCursor.Show(false);
      FacebookManager.Instance.OnLogin -= LoginResult;

      // This checks the manager's logged-in state rather than the result argument.
      if(FacebookManager.pIsLoggedIn)
      {
           
           if(mFacebookClickNotifiedFromThisBehaviour)
           {
            // After a login started here, the game switches to the Facebook avatar and pushes the
            // new user details once the Facebook user data arrives.
            GuiManager.ShowConnectedToFBMessage();
            UserData.pPlayer.useFBAvatar = true;
            FacebookManager.Instance.OnGetUserData += OnFBUserDataFetched;
           }

            UpdateFacebookButtonState();
      }
      else
      {
        Singleton<GuiManager>.Instance.popupPanel.ShowPanel(
                      Localization.Get("fb_conn_failed"), "",
                       null, "",
                       null,
                       false, false, true, null, false, Localization.Get("tournament_title_info"));
      }
     
    }

    /// <summary>
    /// Unsubscribes itself first, so the user details are sent once per login.
    /// </summary>
    void OnFBUserDataFetched(User user)
    {
        FacebookManager.Instance.OnGetUserData  -= OnFBUserDataFetched;
        GSUserData.ChangeUserDetails();
    }

    void UpdateFacebookButtonState()
    {
     if(mFacebookConnectBtn != null)
				{
			   mFacebookConnectBtn.gameObject.SetActive(FacebookManager.pIsLoggedIn == false);
  }
    }

    /// <summary>
    /// The edit button is hidden after one successful rename.
    /// </summary>
    void OnNameChanged(string displayName)
    {
     mEditButton.gameObject.SetActive(false);
     mBasicInfo.SetDisplayName(displayName);
    }

 #endregion
}
