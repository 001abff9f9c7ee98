/*
 * Keeps one shared UserData object with the player's progress, stats, outfit choices and a general
 * key/value store, and saves it as JSON in PlayerPrefs. The server's player record
 * (LocalPlayerData) sits in the static mPlayer, filled by SetPlayerData, and currency, gender and
 * profile getters read it from there. Load goes through LoadFromLocal, which parses the saved JSON
 * or builds defaults. Save serializes the current instance and writes it back. Most changes raise
 * OnPlayerDataUpdatedEvent with the shared instance. Calls that read mPlayer only work after
 * SetPlayerData or LoadLocalJson has assigned it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using GameSparks.Api.Responses;
using JsonFx.Json;
using SelneRa.Facebook;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using static SelneRa.SoccerHeroes.XML.Bag.BagDrop.Multiplayer;
using BRADADEX.WebService;
using GameSparks.Core;
using Bag = SelneRa.SoccerHeroes.XML.Bag.BagDrop.Multiplayer.Drop.Bag;
using SelneRa.Gameplay.Achievements;
using BRADADEX;

[System.Serializable]
public class UserData
{

    public const string HARDCURRENCY_ID             = "HardCurrency";
    public const string SOFTCURRENCY_ID             = "SoftCurrency";
    public const string TOURNAMENT_2ROUNDS_ID       = "TwoRoundsTournament";
    public const string TOURNAMENT_3ROUNDS_ID       = "ThreeRoundsTournament";
    public const string PvP_2PLAYERS_ID             = "PvPTwoPlayers";
    public const string PvP_4PLAYERS_ID             = "PvPFourPlayers";
    public const string PLAYERS_FIRST_WIN           = "PlayersFirstWin";

    // New Data Keys
    public const string RAINBOW_TEXT_KEY            = "RainbowText";
    /// <summary>
    /// Keys of the JersyData dictionary that SetJersyInfo fills and GetJersyDataByKey reads back.
    /// </summary>
    public const string JERSY_NAME                  = "jersyName";
    public const string JERSY_NUMBER                = "jersyNumber";
    public const string JERSY_COLOR                 = "color";

    /// <summary>
    /// Keys of the CustomizationData dictionary. SavePlayerCustomizationByType picks one of these
    /// for each ArticleType it handles.
    /// </summary>
    public const string SKIN_KEY                    = "SkinKey";
    public const string HAIR_KEY                    = "HairKey";
    public const string SHIRT_KEY                   = "ShirtKey";
    public const string SHORTS_KEY                  = "ShortsKey";
    public const string SOCKS_KEY                   = "SocksKey";
    public const string SHOES_KEY                   = "ShoesKey";
    public const string EYEWEAR_KEY                 = "EyewearKey";
    public const string BALL_KEY                    = "BallKey";
    public const string FACESTYLE_KEY               = "FaceStyleKey";
    public const string FACIAL_HAIR_KEY             = "FacialHairKey";

    public const string NAME_KEY                    = "PlayerNameKey";
    public const string PLAYER_PIC_KEY              = "PlayerPictureKey";
    /// <summary>
    /// OnAppPauseEvent reads this entry of pPlayer.publicData and sends it to the server on every
    /// pause and resume, so the entry must be present by then.
    /// </summary>
    public const string SESSION_COUNT_KEY           = "SessionCountKey";

    /// <summary>
    /// This is a PlayerPrefs key, not a file path. The whole serialized UserData is stored as one
    /// string under it.
    /// </summary>
    const string mPlayerDataFileName = "playerData.json";

    /// <summary>
    /// Raised by OnPlayerPicDone after every TakePlayerPic attempt, including the ones that produce
    /// no photo.
    /// </summary>
    public static System.Action<UnityEngine.Texture> OnPlayerPicIsUpdated;

    /// <summary>
    /// Private and static, so callers subscribe through AddListener and RemoveListener. It always
    /// receives the shared instance, not a particular object.
    /// </summary>
    static System.Action<UserData> OnPlayerDataUpdatedEvent;
    /// <summary>
    /// These are instance events. A handler stays on the object it was added to, so after
    /// ResetPlayerData or LoadFromLocal replaces mInstance, that handler no longer hears the new
    /// instance.
    /// </summary>
    public event System.Action OnCurrencyUpdate;
    public event System.Action OnRewardAdded;
    /// <summary>
    /// Raised only by UpdateCurrencyWithAnimation. The float is the animation length in seconds.
    /// </summary>
    public event System.Action<float> OnCurrencyUpdateWithAnimation;

    /// <summary>
    /// Raised by SavePlayerCustomizationByType for every change, including those made while
    /// CreateDefaultAvatarSet builds the starting outfit.
    /// </summary>
    public static event System.Action<ArticleType, string> OnPlayerCustomizationUpdate;

    /// <summary>
    /// Raised from SetPlayerData only when that call passes isFacebookLogin as true.
    /// </summary>
    public static event System.Action OnFacebookLinkedWithGamesparks;

    public string Zone = "Beginner";

    /// <summary>
    /// Public counters saved in the JSON. GetTotalWins and GetTotalCashWinnings sum some of them,
    /// and UpdateStreakFor keeps the streak fields.
    /// </summary>
    public int TotalTournamentsWon;
    public int TotalOnevsXWon;
    public int TotalPWFWon;
    public int TotalSCWinningsMM;
    public int TotalSCWinningsFM;
    public int PWFWinStreak;
    public int VsGlobalWinStreak;
    public int TournamentWinStreak;
    public int TotalStreak;
    public int TotalSCWinningsMisc;
    /// <summary>
    /// CurrentMedals can go down, with a floor of 0, through UpdateCurrentMedalCount. TotalMedals
    /// only grows by the amounts passed to UpdateTotalMedals.
    /// </summary>
    public int TotalMedals;
    public int CurrentMedals;
    public int TotalWinningsLB;
    public int Score;
    public int TotalGoals;

    public bool NotifyFriendOnline          = true;
    public bool NotifyChallengeReceived     = true;
    public bool NotifyGiftSent              = true;

    public int FBConnectShown;
    public bool FBConnectRewarded;

    public bool FourPlayersUnlocked;

    public bool ThreeRoundUnlocked;

    public bool VsGlobalToggleClicked;
    public bool TournamentToggleClicked;	  

    /// <summary>
    /// Keyed by GameType.ToString(). GetModeInfo adds an entry the first time a mode is asked for,
    /// so reads can enlarge this dictionary.
    /// </summary>
    public Dictionary<string, GameMode>     _GameModeInfo = new Dictionary<string, GameMode>();

    public string   FBID;

    /// <summary>
    /// The server-side player record, replaced as a whole by SetPlayerData. Currency, energy,
    /// gender and profile getters all read from it.
    /// </summary>
    static LocalPlayerData mPlayer;
    
    /// <summary>
    /// A snapshot of currencies, inventory and energy. SetPlayerData creates it and
    /// UpdatePreviousPlayerData overwrites it.
    /// </summary>
    static PreviousPlayerData mPreviousPlayerData;

    public static bool pLoggedIn;

    /// <summary>
    /// Private and possibly null after loading. Use pCareerProgress, which creates the list when it
    /// is missing.
    /// </summary>
    List<MatchInfo> CareerProgress;
    public List<string> UnlockedGates;

    /// <summary>
    /// Null until the first block. UpdateBlockedList creates it and IsBlocked treats null as empty.
    /// </summary>
    public List<string> BlockedUsers;

    public SelneRa.CGPurchaseHistory      PurchaseHistroy;

    /// <summary>
    /// BagID = { Mapping key, bag }
    /// </summary>
    public Dictionary<string, object>       CustomData = new Dictionary<string, object>();

    public SelneRa.SoccerHeroes.Gameplay.BagSlot.BagSlots _BagSlots;

    /// <summary>
    /// Null until SetJersyInfo runs. Each call replaces the dictionary instead of merging into it.
    /// </summary>
    public Dictionary<string, object>       JersyData;
    public Dictionary<string, object>       CustomizationData;

    /// <summary>
    /// Item counts are stored as decimal strings. GetOwnedItemCount and AddToOwnedItems parse them
    /// and write them back.
    /// </summary>
    public Dictionary<string, string>       PlayerOwnedItems      = new Dictionary<string, string>();
    /// <summary>
    /// Running averages per city string. They share the TotalMatchesPlayed counter with
    /// TurnbasedSuccessfulShots.
    /// </summary>
    public Dictionary<string, int>          MultiplayerAvgScore   = new Dictionary<string, int>();
    public Dictionary<string, int>          TurnbasedSuccessfulShots = new Dictionary<string, int>();
    public Dictionary<string, int>          TotalMatchesPlayed    = new Dictionary<string, int>();
    public Dictionary<string, int>          TournamentsWon        = new Dictionary<string, int>();
    public Dictionary<string, int>          TournamentsLost       = new Dictionary<string, int>();
    public Dictionary<string, int>          EmojiUsedCount        = new Dictionary<string, int>();

    Texture                                 mAvatarPicture;

    /// <summary>
    /// The shared instance. Only the constructor, ResetPlayerData and LoadFromLocal assign it.
    /// </summary>
    static UserData                         mInstance             = null;

    /// <summary>
    /// Only the first UserData built while mInstance is null becomes the shared instance. Objects
    /// built later leave it as it is, which is why ResetPlayerData clears mInstance before creating
    /// defaults.
    /// </summary>
    public UserData()
    {
        if (mInstance == null)
        {
            mInstance = this;
            CustomData = new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// Runs once, before the type is first used, so session tracking in OnAppPauseEvent is wired up
    /// without any explicit setup call.
    /// </summary>
    static UserData()
    {
        UtBehaviour.OnAppPauseEvent += OnAppPauseEvent;
    }

    #region Properties
    public static LocalPlayerData pPlayer
    {
        get { return mPlayer;}
    }

    public static PreviousPlayerData pPreviousPlayerData
    {
        get { return mPreviousPlayerData; }
    }

    private bool? mLocalNotificationsEnabled;
    /// <summary>
    /// The value is cached in a nullable field and stored in PlayerPrefs as 1 or 0. On the first
    /// read with no stored key, it writes 1 and reports true, so notifications start enabled.
    /// </summary>
    public bool LocalNotificationsEnabled
    {
        get
        {
            if (mLocalNotificationsEnabled == null)
            {
                if (PlayerPrefs.HasKey("mLocalNotificationsEnabled"))
                {
                    mLocalNotificationsEnabled = PlayerPrefs.GetInt("mLocalNotificationsEnabled") == 1;
                }                
                else
                {                    
                    PlayerPrefs.SetInt("mLocalNotificationsEnabled", 1);
                    PlayerPrefs.Save();
                    mLocalNotificationsEnabled = true;
                }
            }

                return mLocalNotificationsEnabled.Value;
        }

        set
        {
            mLocalNotificationsEnabled = value;

            if (mLocalNotificationsEnabled == true)
            {
                PlayerPrefs.SetInt("mLocalNotificationsEnabled", 1);
            }
            else
            {
                PlayerPrefs.SetInt("mLocalNotificationsEnabled", 0);
            }

            PlayerPrefs.Save();
        }
    }

    #region Player Data Properties
    public string BuddyCode
    {
        get
        {
            return mPlayer.buddyCode;
        }
    }

    public string UUID
    {
        get { return mPlayer.playerId; }
    }
    #endregion

    /// <summary>
    /// Logs an error when no instance exists but still returns null, so callers must handle null
    /// themselves.
    /// </summary>
    public static UserData pInstance
    {

        get
        {
            if (mInstance == null)
            {
                Debug.LogError("UserData Instance not ready");
            }
            return mInstance;
        }
    }
    public static bool pIsMale
    {
        get
        {
            return mPlayer.isMale;
        }
    }

    /// <summary>
    /// Hidden from JSON because the UnlockedGates field is what gets saved. The getter creates the
    /// list on demand, so callers never see null.
    /// </summary>
    [JsonIgnore]
    public List<string> pUnlockedGates
    {
        get
        {
            if (UnlockedGates == null)
            {
                UnlockedGates = new List<string>();
            }
            return UnlockedGates;
        }

        set
        {
            UnlockedGates = value;
        }
    }

    /// <summary>
    /// Same pattern as pUnlockedGates: it wraps the private CareerProgress field and creates an
    /// empty list on first read.
    /// </summary>
    [JsonIgnore]
    public List<MatchInfo> pCareerProgress
    {
        get
        {
            if (CareerProgress == null)
            {
                CareerProgress = new List<MatchInfo>();
            }
            return CareerProgress;
        }

        set
        {
            CareerProgress = value;
        }
    }

    /// <summary>
    /// Reads the shared instance, not this object. It is null until OnPlayerPicDone stores a photo.
    /// </summary>
    public Texture pAvatarPicture
    {
        get { return mInstance.mAvatarPicture; }
    }

    // Accessor
    public static Texture pPicture
    {
        // The Facebook picture wins only when the user is logged in and a picture has loaded.
        // Otherwise the avatar photo taken by TakePlayerPic is returned, which may still be null.
        get
        {
            if (FacebookManager.pIsLoggedIn && FacebookManager.pCurrentUser != null && FacebookManager.pCurrentUser.Picture != null)
            {
                return FacebookManager.pCurrentUser.Picture;
            }
            else
            {
                return mInstance.mAvatarPicture;
            }
        }
    }

    #endregion Properties
    
    #region PlayerInfoMethods
    
    /// <summary>
    /// Never returns null. When there is no instance or no history, it returns a new empty history
    /// that is not stored anywhere.
    /// </summary>
    public static SelneRa.CGPurchaseHistory GetPurchaseHistory()
    {
        return (mInstance == null || mInstance.PurchaseHistroy == null) ? new CGPurchaseHistory() : mInstance.PurchaseHistroy;
    }

    /// <summary>
    /// Pushes the current mPlayer energy to EnergyManager when it exists, then raises the currency
    /// and data events so UI can redraw without any values changing.
    /// </summary>
    public void RefreshData()
    {
		if (EnergyManager.GetInstance() != null) 
        {
			EnergyManager.GetInstance().SetEnergyData(mPlayer);
		}

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate();
        }

        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(mInstance);
        }
    }
    
    /// <summary>
    /// The order matters: the current outfit is unloaded before the other gender model is picked,
    /// and the saved outfit is loaded onto the new model last.
    /// </summary>
    public void RefreshPickedGender()
    {
        if (AvatarManager.pCurrentPlayer == null)
        {
            return;
        }

        Mannequin.Instance.UnloadCurrentOutFit();
        AvatarManager.Instance.PickPlayerWithGender(pIsMale);
        Mannequin.Instance.LoadOutfitDataFromDatabase();
    }

    /// <summary>
    /// Mutates PreviousPlayerData from the UserData
    /// </summary>
    public void UpdatePreviousPlayerData()
    {
        // update when necessary 
        mPreviousPlayerData.UpdateData(mPlayer.softCurrency, mPlayer.hardCurrency, mPlayer.vipPoints, mPlayer.inventory, mPlayer.energyCurrent);
    }

    /// <summary>
    /// Takes absolute totals, not deltas. The Add and Subtract helpers compute the new totals and
    /// route them through here so both events always fire.
    /// </summary>
    public void UpdateCurrency(int softCurrency, int hardCurrency, int vipPoints)
    {
        //Player data will remain in LocalPlayerData class only, not going to save this data in Json format
        mPlayer.SetCurrency(softCurrency, hardCurrency, vipPoints);

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate();
        }

        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(mInstance);
        }
    }

    //Indicates weather we need to animate the soft currency or update the curency instantly, animation time in seconds is passed as an argument
    public void UpdateCurrencyWithAnimation(float animationTime)
    {


        // Only raises the event. Currency values must already have been changed by another call.
        if (OnCurrencyUpdateWithAnimation != null)
        {
            OnCurrencyUpdateWithAnimation(animationTime);
        }
    }

    /// <summary>
    /// mPlayer applies the reward, passing currencyUpdated through. Listeners then hear the reward,
    /// currency and data events in that order.
    /// </summary>
    public void AddRewards(Rewards rewards, bool currencyUpdated = false)
    {
        mPlayer.AddReward(rewards, currencyUpdated);

        if (OnRewardAdded != null)
        {
            OnRewardAdded();
        }

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate();
        }

        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(mInstance);
        }
    }

    /// <summary>
    /// Adds the currency locally
    /// </summary>
    public void AddCurrency(CurrencyType inType, int inValue)
    {

        // Energy goes to PlayerIOManager instead of mPlayer. Any other CurrencyType is ignored
        // without error.
        if (inType == CurrencyType.SoftCurrency)
        {
            AddSoftCurrency(inValue);
        }
        else if (inType == CurrencyType.HardCurrency)
        {
            AddHardCurrency(inValue);
        }
        else if (inType == CurrencyType.Energy)
        {
            PlayerIOManager.Energy.AddEnergy(inValue);
        }
    }

    /// <summary>
    /// Adds the Soft currency locally
    /// </summary>
    public void AddSoftCurrency(int value)
    {
        // Example: soft currency 100 with value 25 gives 125. A negative value lowers the balance
        // with no check for going below zero.
        UpdateCurrency(mPlayer.softCurrency + value, mPlayer.hardCurrency, mPlayer.vipPoints);
    }

    /// <summary>
    /// Adds the Hard currency locally
    /// </summary>
    public void AddHardCurrency(int inValue)
    {
        UpdateCurrency(mPlayer.softCurrency, mPlayer.hardCurrency + inValue, mPlayer.vipPoints);
    }

    /// <summary>
    /// Subtracts the currency locally
    /// </summary>
    public bool SubtractCurrency(CurrencyType inType, int inValue)
    {
        // Returns false, with nothing changed, for Energy or any type other than soft and hard
        // currency.
        if (inType == CurrencyType.SoftCurrency)
        {
            return SubtractSoftCurrency(inValue);
        }
        else if (inType == CurrencyType.HardCurrency)
        {
            return SubtractHardCurrency(inValue);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Subtracts the Soft currency locally
    /// </summary>
    public bool SubtractSoftCurrency(int inValue)
    {
        //Can be used to verify that there is enough currency to subtract and wehan not to.
        bool lRet = mPlayer.softCurrency >= inValue;

        // Example: with a balance of 50, a request for 60 returns false and leaves 50, while a
        // request for 50 succeeds and leaves 0.
        if (lRet)
        {
            UpdateCurrency(mPlayer.softCurrency - inValue, mPlayer.hardCurrency, mPlayer.vipPoints);
        }

        return lRet;
    }

    /// <summary>
    /// Subtracts the Hard currency locally
    /// </summary>
    public bool SubtractHardCurrency(int inValue)
    {
        //Can be used to verify that there is enough currency to subtract and wehan not to.
        bool lRet = mPlayer.hardCurrency >= inValue;

        if (lRet)
        {
            UpdateCurrency(mPlayer.softCurrency, mPlayer.hardCurrency - inValue, mPlayer.vipPoints);
        }

        return lRet;
    }

	/// <summary>
	/// Unlike currency, score lives in this object, so it is saved to PlayerPrefs before listeners
	/// are told.
	/// </summary>
	public void AddScore(int value)
    {
        Score += value;

        Save();
        
        // When save, also update profile UI
        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(mInstance);
        }
    }

    public void SubtractScore(int value)
    {
        Score -= value;

        Save();

        // When save, also update profile UI
        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(mInstance);
        }
    }

    #endregion

    #region CustomData

    /// <summary>
    /// Returns the data by key
    /// </summary>
    public T GetCustomData<T>(string key)
    {
        // Check if object does not exist, create default 
        if (!CustomData.ContainsKey(key))
        {
            // A missing key gets default(T) stored in memory, which is null for reference types
            // and 0 for numbers. Nothing is saved at this point.
            Debug.Log("General data for Key not found, returning default : " + key);
            CustomData.Add(key, (T)default(T));
        }

        // Unboxing needs the stored type to match T exactly. An int stored under the key and read
        // as long throws InvalidCastException.
        return (T)CustomData[key];
    }

    /// <summary>
    /// Set Data in CustomData, only needed for offline mode
    /// key is the index key, need to use "" wrap
    /// </summary>
    public void SetCustomData(string key, object value)
    {
        // Adds or overwrites the entry, then saves everything, so each call writes the full JSON.
        if (!CustomData.ContainsKey(key))
        {
            CustomData.Add(key, value);
        }
        else
        {
            CustomData[key] = value;
        }

        Save();
    }

    public GameMode GetModeInfo(GameType gameType)
    {
        // The enum name is the dictionary key. An unseen mode is created empty and added, so later
        // saves include it.
        string lGameTypeString = gameType.ToString();

        if (!_GameModeInfo.ContainsKey(lGameTypeString))
        {
            GameMode    lModeinfo = new GameMode(gameType);
            _GameModeInfo.Add(lGameTypeString, lModeinfo);
        }

        return _GameModeInfo[lGameTypeString];        
    }
    
    public GameMode.Tier GetTierInfoForMode(int tier, GameType gameType)
    {
        return GetModeInfo(gameType).GetTierInfo(tier);
    }

    /// <summary>
    /// The result is the bag of a shallow clone of the tier. Because of that it is the same Bag
    /// object the tier holds, not a copy.
    /// </summary>
    public Bag GetTierBagForMode(int tier, GameType gameType)
    {
        //for 1vis3, bags are same as for 1vs1
        if (gameType == GameType.OneVsThree)
        {
            // OneVsThree reads and stores its bag in the OneVsOne tier, so both modes share one
            // rolled bag for each tier.
            gameType = GameType.OneVsOne;
        }

        GameMode.Tier   lTierInfo   = GetTierInfoForMode(tier, gameType);
        // A bag is rolled only once per tier and kept until ResetMedals clears it. If the roll
        // returns null, nothing is stored and the next call rolls again.
        if (lTierInfo._Bag == null)
        {
            Drop    lBags = BagManager.GetMultiplayerDrop(gameType.ToString(), tier);
            
            Bag     lBag = lBags.GetBagByChance();

            if (lBag != null)
            {
                lTierInfo.SetBag(lBag);
                Save();
            }
        }

        return lTierInfo.Clone()._Bag;
    }

    /// <summary>
    /// Add a win for current game mode, at the current tier
    /// </summary>
    /// <param name="count"></param>
    public void AddTieredMatchesWonForMode(int tier, int count, GameType gameType)
    {
        //more matches play
        GetTierInfoForMode(tier, gameType).AddWins((uint)count);

        // AddWins has already added count to the tier's total matches, so a win must not also be
        // recorded through AddTieredTotalMatchesForMode.
        Save();
    }

    /// <summary>
    /// Add a lose for current game mode, at the current tier
    /// </summary>
    /// <param name="count"></param>
    public void AddTieredMatchesLostForMode(int tier, int count, GameType gameType)
    {
        // A loss only raises the total. TotalLoses is derived as TotalMatches minus wins, for
        // example 10 matches and 6 wins give 4 losses.
        GetTierInfoForMode(tier, gameType).AddLose((uint)count);

        Save();
    }

    /// <summary>
    /// Add completed matches for current game mode, at the current tier
    /// </summary>
    /// <param name="count"></param>
    public void AddTieredMatchesCompleatedForMode(int tier, int count, GameType gameType)
    {
        //more matches play
        GetTierInfoForMode(tier, gameType).AddMatchesCompleated((uint)count);

        // Completed matches are a separate counter from total matches and are not updated by wins
        // or losses.
        Save();
    }

    /// <summary>
    /// Add a totalmatches played for current game mode, at the current tier
    /// </summary>
    /// <param name="count"></param>
    public void AddTieredTotalMatchesForMode(int tier, int count, GameType gameType)
    {
        //more matches play
        GetTierInfoForMode(tier, gameType).AddTotalMatches((uint)count);

        Save();
    }

    #endregion CustomData

    #region Customization
    /// <summary>
    /// Writes into CustomData through AddData and then saves. HasObjectExist checks the same
    /// dictionary.
    /// </summary>
    public void SaveObject(string name, string value) //HandlePlayerSkin
    {
        AddData(name, value);

        Save();
    }

    public bool HasObjectExist(string name) //HandlePlayerSkin
    {
        return HasKey(name);
    }

    /// <summary>
    /// Replaces any previous jersey data. The colour enum is stored as its int value, and the
    /// callback, when given, always gets true.
    /// </summary>
    public void SetJersyInfo(string jersyName, string jersyNumber, CustomJerseyColor color, Action<bool> statusCallback)
    {
        JersyData = new Dictionary<string, object>();

        JersyData.Add(JERSY_NAME, jersyName);

        JersyData.Add(JERSY_NUMBER, jersyNumber);

        JersyData.Add(JERSY_COLOR, (int)color);
        Save();

        if (statusCallback != null)
        {
            statusCallback(true);
        }
    }

    public object GetJersyDataByKey(string key)
    {
        if (JersyData != null)
        {
            object      lData = null;
            JersyData.TryGetValue(key, out lData);
            return lData;
        }
        return null;
    }

    /// <summary>
    /// Maps the article type to one of the CustomizationData keys, inserts or overwrites the id
    /// there, saves if asked, and then raises OnPlayerCustomizationUpdate.
    /// </summary>
    public void SavePlayerCustomizationByType(ArticleType type, string id, bool save = true)
    {
        string      lPlayerPrefsKey = string.Empty;

        switch (type)
        {
            case ArticleType.Skin:
                lPlayerPrefsKey = SKIN_KEY;
                break;

            case ArticleType.Hair:
                lPlayerPrefsKey = HAIR_KEY;
                break;

            case ArticleType.Shirt:
                lPlayerPrefsKey = SHIRT_KEY;
                break;

            case ArticleType.Shorts:
                lPlayerPrefsKey = SHORTS_KEY;
                break;

            case ArticleType.Socks:
                lPlayerPrefsKey = SOCKS_KEY;
                break;

            case ArticleType.Shoes:
                lPlayerPrefsKey = SHOES_KEY;
                break;

            case ArticleType.Eyewear:
                lPlayerPrefsKey = EYEWEAR_KEY;
                break;

            case ArticleType.Ball:
                lPlayerPrefsKey = BALL_KEY;
                break;

            case ArticleType.Face:
                lPlayerPrefsKey = FACESTYLE_KEY;
                break;

            case ArticleType.FacialHair:
                lPlayerPrefsKey = FACIAL_HAIR_KEY;
                break;

            default:
                break;
        }

        if (CustomizationData == null)
        {
            CustomizationData = new Dictionary<string, object>();
        }

        if (CustomizationData.ContainsKey(lPlayerPrefsKey))
        {
            CustomizationData[lPlayerPrefsKey] = id;
        }
        else
        {
            CustomizationData.Add(lPlayerPrefsKey, id);
        }

        // CreateDefaultAvatarSet passes false so it can set several articles and save once. The
        // event below still fires in that case.
        if (save)
        {
            Save();
        }

        if (OnPlayerCustomizationUpdate != null)
        {
            OnPlayerCustomizationUpdate(type, id);
        }
    }

    /// <summary>
    /// With save false, only mPlayer changes. With save true, the value is also written to
    /// CustomData under "isMale", which Load restores, and sent through GSUserData.
    /// </summary>
    public void SaveGenderType(bool isMale, bool save = true)
    {   
        mPlayer.isMale = isMale;
        if (save)
        {
            AddData("isMale", isMale);
            Save();
            GSUserData.ChangeUserDetails();
        }
    }

    public object GetCustomizationName(string playerPrefsKey)
    {
        if (CustomizationData != null && CustomizationData.ContainsKey(playerPrefsKey))
        {            
            object      lData = null;
            CustomizationData.TryGetValue(playerPrefsKey, out lData);
            return lData;
        }
        return null;
    }       

    public int GetOwnedItemCount(string keyId)
    {
        // int.Parse throws if a stored count is not a valid integer. A missing key counts as 0.
        return PlayerOwnedItems.ContainsKey(keyId) ? int.Parse(PlayerOwnedItems[keyId]) : 0;
    }

    /// <summary>
    /// Does nothing at all when PlayerOwnedItems is null. Example: an unseen key starts at "0", and
    /// count 2 turns it into "2".
    /// </summary>
    public void AddToOwnedItems(string keyId, int count = 1, bool inSave = true)
    {
        //check if playerOwnedItems is NULL
        if (PlayerOwnedItems != null)
        {
            if (!PlayerOwnedItems.ContainsKey((string)keyId))
            {
                PlayerOwnedItems.Add(keyId, "0");
            }

            PlayerOwnedItems[keyId] = (count + this.GetOwnedItemCount(keyId)).ToString();

            if (inSave)
            {
                Save();
            }
        }
    }

    public bool IsItemOwned(string keyId)
    {
        // True if the id is in the server inventory, or if any "items_unlocked" PlayerPrefs key
        // exists, which unlocks every item, or if the id matches a facial style in the catalogue.
        return (UserData.pPlayer.inventory != null && UserData.pPlayer.inventory.ContainsKey(keyId))
                || (PlayerPrefs.HasKey("items_unlocked")) || (LockerRoomLogic.articleCat.facialStyles.Find(delegate (Face e) { return e.ID == keyId; }) != null);
    }

    #endregion Customization

    #region CareerModeTutorial

    public int GetDifference(int cost)
    {
        // A positive result is the shortfall. For example, cost 300 with 120 soft currency gives
        // 180, and a negative result means the player can afford it.
        return cost - GetSoftcurrency();
    }
    #endregion

    #region PlayerData

    /// <summary>
    /// Calls the new listener right away with the current instance, which may be null, so it does
    /// not wait for the next change.
    /// </summary>
    public static void AddListener(System.Action<UserData> listener)
    {
        if (listener != null)
        {
            OnPlayerDataUpdatedEvent += listener;
            listener(mInstance);
        }
    }

    public static void RemoveListener(System.Action<UserData> listener)
    {
        if (listener != null)
        {
            OnPlayerDataUpdatedEvent -= listener;
        }
    }

    /// <summary>
    /// Goes through pInstance, so it logs an error if no instance exists yet.
    /// </summary>
    public static void InvokeUpdatedEvent()
    {
        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(pInstance);
        }
    }

    #endregion


    #region DataManagement

    /// <summary>
    /// After loading, gender comes from the "isMale" CustomData entry when present. Otherwise
    /// mPlayer keeps its current value.
    /// </summary>
    public static void Load()
    {
        LoadFromLocal();
        if (mPlayer != null)
        {
            mPlayer.isMale = Convert.ToBoolean(GetData("isMale", mPlayer.isMale));
        }
    }

    public static void Save()
    {
        // Serializes the shared instance through LoadLocalJson and writes it straight to
        // PlayerPrefs.
        SaveLocal(LoadLocalJson());
    }

    static void OnSaveEvent(WebServiceEvent inEvent, string inData, object inUserData)
    {
        if (inEvent == WebServiceEvent.ERROR)
        {
        }
    }
    
    // Resets ALL player data
    public static void ResetPlayerData()
    {
        // Clearing the reference first lets the constructor called by CreateDefaultUserData become
        // the new shared instance.
        mInstance = null;
        UserData lNewData = CreateDefaultUserData();
        Save();
    }

    public static void ResetCareerProgress()
    {
        // Uses mInstance directly, so it requires an instance to exist.
        mInstance.CareerProgress = new List<MatchInfo>();

        Save();
    }

    public static void AddPurchaseToHistory(CGMarkeItem item)
    {
        // Ignored when there is no instance. Otherwise the history is created on demand, and the
        // purchase is added and saved.
        if (mInstance != null)
        {
            if (mInstance.PurchaseHistroy == null)
            {
                mInstance.PurchaseHistroy = new CGPurchaseHistory();
            }

            mInstance.PurchaseHistroy.AddPurchaseToHistory(item);
            Save();
        }
    }

    public static bool IsItemPurchased(string itemID)
    {
        if (mInstance != null && mInstance.PurchaseHistroy != null)
        {
            // Matches by product id across every recorded purchase.
            return (mInstance.PurchaseHistroy._PurchaseHistory.Find(delegate (CGPurchaseHistoryData e) { return e._ProductId == itemID;}) != null);            
        }

        return false;
    }

    public static float TotalDollarsSpent()
    {
        if (mInstance != null && mInstance.PurchaseHistroy != null)
        {
            return mInstance.PurchaseHistroy._TotalDollarsSpent;
        }
        return 0;
    }

    public static bool IsPayingUser()
    {
        if (mInstance != null && mInstance.PurchaseHistroy != null)
        {
            return mInstance.PurchaseHistroy.pIsPayingUser;
        }

        return false;
    }

    public static object GetData(string key)
    { 
        // Throws KeyNotFoundException for a missing key. The overload with a default value avoids
        // this.
        return mInstance.CustomData[key];
    }

    public static void RemoveKey(string inKey)
    {
        if (mInstance != null && mInstance.CustomData.ContainsKey(inKey))
        {
            mInstance.CustomData.Remove(inKey);
        }
    }

    public static object GetData(string key, object defaultValue)
    {
        if (mInstance.CustomData.ContainsKey(key))
        {
            return mInstance.CustomData[key];
        }

        return defaultValue;
    }

    public static int GetInt(string key)
    {
        // Needs a boxed int. A long or double stored under the key fails the cast, which the
        // defaulted overload below catches and turns into its default.
        return (int)mInstance.CustomData[key];
    }

    public static int GetInt(string key, int defaultValue)
    {   
        try
        {
            if (mInstance.CustomData.ContainsKey(key))
            {
                return (int)mInstance.CustomData[key];
            }
        }
        catch (Exception)
        {

        }
        return defaultValue;
    }

    public static string GetString(string key)
    {
        return (string)mInstance.CustomData[key];
    }

    public static string GetString(string key, string defaultValue)
    {
        if (mInstance.CustomData.ContainsKey(key))
        {
            return (string)mInstance.CustomData[key];
        }

        return defaultValue;
    }

    /// <summary>
    /// Does the key exist
    /// </summary>
    public static bool HasKey(string key)
    {
        return mInstance.CustomData.ContainsKey(key);
    }

    /// <summary>
    /// Add data by Key
    /// </summary>
    public static void AddData(string key, object value)
    {
        // Returns silently with no instance. It never saves, so callers such as SaveObject save
        // afterwards.
        if (mInstance == null || mInstance.CustomData == null)
        {
            return;
        }

        if (mInstance.CustomData.ContainsKey(key))
        {
            mInstance.CustomData[key] = value;
        }
        else
        {
            mInstance.CustomData.Add(key, value);
        }
    }

    /// <summary>
    /// Not saved here. Blocking the same id twice stores it twice, and List.Remove drops only one
    /// copy, so IsBlocked stays true until it is unblocked as many times.
    /// </summary>
    public static void UpdateBlockedList(string uuid, bool isBlocked)
    {
        if (isBlocked)
        {
            if (mInstance.BlockedUsers == null)
            {
                mInstance.BlockedUsers = new List<string>();
            }

            mInstance.BlockedUsers.Add(uuid);
        }
        else
        {
            if (mInstance.BlockedUsers != null)
            {
                mInstance.BlockedUsers.Remove(uuid);
            }
        }
    }

    public static bool IsBlocked(string uuid)
    {
        if (mInstance.BlockedUsers != null)
        {
            return mInstance.BlockedUsers.Contains(uuid);
        }
        return false;
    }

    #endregion DataManagement

    #region PlayerData

    public static string LoadLocalJson()
    {
        // Creates an empty LocalPlayerData when none is set, so later reads of mPlayer do not hit
        // null. Returns null when there is no instance.
        if (mInstance != null)
        {
            if (mPlayer == null)
            {
                mPlayer = new LocalPlayerData();
            }

            return mInstance.ToJson();
        }
        return null;
    }

    public static string GetName()
    {
        return mPlayer.displayName;
    }
    
    public static string GetPlayerID()
    {
        return mPlayer.playerId;
    }

    /// <summary>
    /// Returns the Facebook user id while logged in, and otherwise the server player id.
    /// </summary>
    public static string PlayerID
    {
        get
        {
            if(FacebookManager.pIsLoggedIn)
            {
                return AccessToken.CurrentAccessToken.UserId;
            }
            return GetPlayerID();
        }
    }

    public static Texture GetCountryFlag()
    {
        return GetCountryFlag(mPlayer.countryCode);
    }

    public static Texture GetCountryFlag(string country)
    {
        // A null or empty country code loads the "NoCountry" flag from the asset bundle instead.
        if (string.IsNullOrEmpty(country))
        {
            country = "NoCountry";
        }
        return ResourceManager.LoadAssetFromBundle<Texture>(@"countryflags/" + country);
    }

    /// <summary>
    /// Loads the data from local device
    /// </summary>
    private static UserData LoadFromLocal()
    {
        try
        {
            string  lPlayerDataJson = null;
            // A missing key or an empty string both lead to default data. If the saved JSON fails
            // to parse, the exception is logged and defaults are used as well.
            if(PlayerPrefs.HasKey(mPlayerDataFileName))
            {
                lPlayerDataJson = PlayerPrefs.GetString(mPlayerDataFileName);
            }

            if (!string.IsNullOrEmpty(lPlayerDataJson))
            {
                try
                {
                    mInstance = ExtensionMethods.FromJson<UserData>(lPlayerDataJson);
                }
                catch (Exception e)
                {
                    SelneRa.CGDebug.LogException(e, SelneRa.CGDebug.Priority.High);    
                    
                    CreateDefaultUserData();
                }
            }
            else
            {
                CreateDefaultUserData();
            }

        }
        catch (Exception e)
        {
            SelneRa.CGDebug.LogException(e, SelneRa.CGDebug.Priority.High);
            
            mInstance = CreateDefaultUserData();
        }

        // Listeners are told after every load, whether it came from saved JSON or from defaults.
        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(mInstance);
        }

        return mInstance;
    }

    static void OnCountryFlagLoaded(ResourceEvent inEvent, string inUrl, object arg3, object arg4)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
        }        
    }

    /// <summary>
    /// Saves the data to local device
    /// </summary>
    private static string SaveLocal(string json)
    {
        // PlayerPrefs.Save flushes to disk right away. The same JSON is returned unchanged.
        PlayerPrefs.SetString(mPlayerDataFileName, json);
        PlayerPrefs.Save();

        return json;
    }

    /// <summary>
    /// Creates default player data on first load
    /// </summary>
    private static UserData CreateDefaultUserData()
    {
        // The result is not kept because the constructor sets mInstance. This only works when
        // mInstance was null beforehand.
        new UserData();

        // Create default avatar
        CreateDefaultAvatarSet();

        Save();
        
        return mInstance;
    }

    /// <summary>
    /// If there are still missing data (for new players), post the default value
    /// </summary>
    private static void CreateDefaultAvatarSet()
    {
        // Asks the catalogue for a random set for the current gender, passing a one-element id
        // array. Each article is marked owned with count "1" unless already owned, then equipped
        // without saving.
        List<AbstractArticle> lAvatarSet        = CatalogueManager.GetRandomAvatarSet(mPlayer.isMale, new string[] { "Event_Shirt_01" });

        for (int i = 0; i < lAvatarSet.Count; i++)
        {
            if (!mInstance.PlayerOwnedItems.ContainsKey(lAvatarSet[i].ID))
            {
                mInstance.PlayerOwnedItems.Add(lAvatarSet[i].ID, "1");
            }

            mInstance.SavePlayerCustomizationByType(CatalogueManager.GetArticleByID(lAvatarSet[i].ID).slot, lAvatarSet[i].ID, false);
        }

        // The default face is equipped but not added to owned items, while the default ball below
        // is both owned and equipped.
        Face        lDefaultFace        = (Face)CatalogueManager.GetDefaultArticleByType(ArticleType.Face);

        if (lDefaultFace != null)
        {
            mInstance.SavePlayerCustomizationByType(ArticleType.Face, lDefaultFace.ID, false);
        }

        BallData    lBall               = (BallData)CatalogueManager.GetDefaultArticleByType(ArticleType.Ball);

        if (lBall != null)
        {
            if (!mInstance.PlayerOwnedItems.ContainsKey(lBall.ID))
            {
                mInstance.PlayerOwnedItems.Add(lBall.ID, "1");
            }

            mInstance.SavePlayerCustomizationByType(ArticleType.Ball, lBall.ID, false);
        }
    }

    /// <summary>
    /// Sums the completed matches of one tier across every GameType value. The lookup also creates
    /// empty mode and tier entries that were missing.
    /// </summary>
    private int GetTotalCompleatedMatchesForTier(int tierNo)
    {
        int     lTotalCompleated = 0;

        GameType[]  lGameTypes = (GameType[])Enum.GetValues(typeof(GameType));
        foreach(GameType lGameType in lGameTypes)
        {
            lTotalCompleated += GetTierInfoForMode(tierNo, lGameType).TotalCompleated;
        }
        return lTotalCompleated;
    }

    #endregion DataManagement

    #region Avatar

    /// <summary>
    /// Coroutine. It reports null and stops when a Facebook avatar is in use or no player model
    /// exists, and waits frame by frame until AvPhotoManager exists.
    /// </summary>
    public static IEnumerator TakePlayerPic()
    {
        if (pPlayer.useFBAvatar.HasValue && pPlayer.useFBAvatar == true && FacebookManager.pIsLoggedIn)
        {
            OnPlayerPicDone(null);
            yield break;
        }

        if (AvatarManager.pCurrentPlayer == null)
        {
            OnPlayerPicDone(null);
            yield break;
        }

        while (!AvPhotoManager.HasInstance())
        {
            // Listeners are told null on every frame spent waiting.
            OnPlayerPicDone(null);

            yield return null;
        }

        // take a new picture of the user, in case player has changed stuff in the PlayerAvatar
        if (AvPhotoManager.Instance != null && PlayerModelAligner.HasInstance())
        {
            AvPhotoManager.Instance.TakeAvatarPic(PlayerModelAligner.Instance, OnPlayerPicDone);
        }
    }

    static void OnPlayerPicDone(Texture inPicture)
    {
        // A real photo is kept as the avatar picture and uploaded. A null result is swapped for a
        // new Texture before listeners are called.
        if (inPicture != null)
        {
            mInstance.mAvatarPicture = inPicture;
            
            // call to gamesparks to upload player pic 
            GSProfileImageInterface.Upload(inPicture);
        }
        else
        {
            inPicture = new Texture();            
        }

        if (OnPlayerPicIsUpdated != null)
        {
            OnPlayerPicIsUpdated(inPicture);
        }        
    }

    #endregion Avatar

    /// <summary>
    /// Total number of matches player has played
    /// </summary>
    public int GetTotalMatchesPlayedInTier(string inCity)
    {
        // Keyed by the city string. A city with no entry returns 1, not 0.
        if (TotalMatchesPlayed.ContainsKey(inCity))
        {
            return TotalMatchesPlayed[inCity];
        }

        return 1;
    }

    public int GetMultiplayerAvgScore(string inCity)
    {
        if (MultiplayerAvgScore.ContainsKey(inCity))
        {
            return MultiplayerAvgScore[inCity];
        }

        return 0;
    }

    public int GetAvgSuccessfulShots(string city)
    {
        if (TurnbasedSuccessfulShots.ContainsKey(city))
        {
            return TurnbasedSuccessfulShots[city];
        }

        return 0;
    }

    /// <summary>
    /// Adds TotalMatches for every GameType across every Stage value except Career and negative
    /// values. Each pair looked up is created if missing.
    /// </summary>
    public int GetPlayersTotalMatches()
    {
        int     lTotalMatchesPlayed = 0;
        GameType[]  lGameTypes       = (GameType[])Enum.GetValues(typeof(GameType));

        Stage[]     lTiers          = (Stage[])Enum.GetValues(typeof(Stage));
        List<int>           lTierNos        = new List<int>();
        for (int i = 0; i < lTiers.Length; i++)
        {
            int     lTierNo         = (int)lTiers[i];
            if (lTiers[i] != Stage.Career && lTierNo >= 0)
            {
                lTierNos.Add(lTierNo);
            }
        }
        for(int k = 0; k < lGameTypes.Length; k++)
        {
            for(int j = 0; j < lTierNos.Count; j++)
            {
                lTotalMatchesPlayed += GetTierInfoForMode(lTierNos[j], lGameTypes[k]).TotalMatches;
            }
        }

        return lTotalMatchesPlayed;
    }

    public int GetPlayersTotalMatchesForMode(string inGameMode)
    {
        int     lTotalMatchesPlayed = 0;

        List<GameType>  lGameTypes          = new List<GameType>();

        // Maps mode names to game types. An unrecognised name leaves the list empty, so the result
        // is 0.
        if (inGameMode == "OneVsOne")
        {
            lGameTypes.Add(GameType.OneVsOne);
            lGameTypes.Add(GameType.OneVsThree);
        }
        else if (inGameMode == "KOTournament")
        {
            lGameTypes.Add(GameType.TwoRounds);
            lGameTypes.Add(GameType.ThreeRounds);
        }
        else if (inGameMode == "ChallengeFriends")
        {
            lGameTypes.Add(GameType.WithFriends);
        }

        Stage[]     lTiers              = (Stage[])Enum.GetValues(typeof(Stage));
        List<int>   lTierNos            = new List<int>();

        for (int i = 0; i < lTiers.Length; i++)
        {
            int     lTierNo         = (int)lTiers[i];
            if (lTiers[i] != Stage.Career && lTierNo >= 0)
            {
                lTierNos.Add(lTierNo);
            }
        }

        for (int k = 0; k < lGameTypes.Count; k++)
        {
            for (int j = 0; j < lTierNos.Count; j++)
            {
                lTotalMatchesPlayed += GetTierInfoForMode(lTierNos[j], lGameTypes[k]).TotalMatches;
            }
        }

        return lTotalMatchesPlayed;
    }

    #region TutorialInfoMethods

    /// <summary>
    /// Updates the total win streak and the win streak of the given mode
    /// </summary>
    public static void UpdateStreakFor(string inMode, bool won, bool save = true)
    {
        // The total streak always moves. Only the three listed mode strings also move their own
        // streak. Example: two wins then a loss in "KOTournament" go 1, 2, 0.
        if (won)
        {
            ++pInstance.TotalStreak;
        }
        else
        {
            pInstance.TotalStreak = 0;
        }


        if (inMode == "OneVsOne")
        {
            if (won)
            {
                ++pInstance.VsGlobalWinStreak;
            }
            else
            {
                pInstance.VsGlobalWinStreak = 0;
            }
        }
        else if (inMode == "KOTournament")
        {
            if (won)
            {
                ++pInstance.TournamentWinStreak;
            }
            else
            {
                pInstance.TournamentWinStreak = 0;
            }
        }
        else if (inMode == "ChallengeFriends")
        {
            if (won)
            {
                ++pInstance.PWFWinStreak;
            }
            else
            {
                pInstance.PWFWinStreak = 0;
            }
        }

        if (save)
        {
            Save();
        }
    }


    /// <summary>
    /// Avg goals.
    /// </summary>
    public int UpdateMultiplayerAvgScore(string inCity, int tierID, int inScore)
    {

        // Both this method and UpdateSuccessfulShots increment the same per-city counter, so
        // calling both for one match counts it twice. Nothing here is saved.
        if (TotalMatchesPlayed.ContainsKey(inCity))
        {
            ++TotalMatchesPlayed[inCity];
        }
        else
        {
            TotalMatchesPlayed.Add(inCity, 1);
        }

        int     lCurentAvg          = GetMultiplayerAvgScore(inCity);
        int     lNewAvg             = 0;

        int     lTotalMatchesPlayed = GetTotalMatchesPlayedInTier(inCity);
        
        if (lTotalMatchesPlayed > 1)
        {
            // Integer running mean. Example: average 3 over 3 earlier matches plus a score of 7
            // gives (9 + 7) / 4 = 4. Truncation makes (3 + 4) / 2 give 3.
            lNewAvg = (lCurentAvg * (lTotalMatchesPlayed - 1) + inScore) / lTotalMatchesPlayed;
        }
        else //the 1st win
        {
            lNewAvg             = inScore;
        }

        if (MultiplayerAvgScore.ContainsKey(inCity))
        {
            MultiplayerAvgScore[inCity] = lNewAvg;
        }
        else
        {
            MultiplayerAvgScore.Add(inCity, lNewAvg);
        }

        return MultiplayerAvgScore[inCity];
    }

    public int UpdateSuccessfulShots(string city, int successfulShots)
    {        
        if (TotalMatchesPlayed.ContainsKey(city))
        {
            ++TotalMatchesPlayed[city];
        }
        else
        {
            TotalMatchesPlayed.Add(city, 1);
        }

        int currentAvg = GetAvgSuccessfulShots(city);
        int newAvg = 0;

        int totalMatchesPlayed = GetTotalMatchesPlayedInTier(city);

        if (totalMatchesPlayed > 1)
        {
            // Same running mean as the score average, using the shared counter that was just
            // incremented.
            newAvg = (currentAvg * (totalMatchesPlayed - 1) + successfulShots) / totalMatchesPlayed;
        }
        else //the 1st win
        {
            newAvg = successfulShots;
        }

        if (TurnbasedSuccessfulShots.ContainsKey(city))
        {
            TurnbasedSuccessfulShots[city] = newAvg;
        }
        else
        {
            TurnbasedSuccessfulShots.Add(city, newAvg);
        }

        return TurnbasedSuccessfulShots[city];
    }
    public float GetAverageWins(int tier)
    {
        var Info = GetTierInfoForMode(tier, GameType.OneVsOne);
        // Uses OneVsOne only. Example: 3 wins out of 4 matches gives 0.75, and a tier with no
        // matches gives 0.
        if (Info != null && Info.TotalMatches > 0)
        {
            return (float)Info.TotalWins / Info.TotalMatches;
        }
        return 0;
    }
    #endregion Tutorial Info

    #region Score
    public int GetTotalCashWinnings()
    {
        return TotalSCWinningsMM + TotalSCWinningsFM + TotalSCWinningsMisc;
    }

    public int GetTotalWins()
    {
        return TotalTournamentsWon + TotalPWFWon + TotalOnevsXWon;
    }
    #endregion Score

    #region Medals
    public static void UpdateCurrentMedalCount(int count, bool add)
    {
        if (add)//add
        {
            pInstance.CurrentMedals += count;
        }
        else//remove
        {
            // Removal is skipped at 0 and clamped so the count never goes below zero. Example: 5
            // minus 8 leaves 0.
            if (pInstance.CurrentMedals > 0)
            {
                int     lAmount = pInstance.CurrentMedals - count;

                pInstance.CurrentMedals = lAmount >= 0 ? lAmount : 0;
            }
        }

        // The resulting count is posted to the league leaderboard before listeners are told and
        // the data is saved.
        SelneRa.WSLeague.PostToGlobalLeaderboard(null, SelneRa.WSLeague.pAllTimeLeaderboard, pInstance.CurrentMedals);

        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(mInstance);
        }

        Save();
    }

    public static void UpdateTotalMedals(int amount)
    {
        pInstance.TotalMedals += amount;

        CGSocialPlayServices.PostLeadboardScore("YOUR_TOTAL_MEDALS_LEADERBOARD_ID", pInstance.TotalMedals); 

        // The achievement gets the amount just added, not the new total, and only when that amount
        // is positive.
        if (amount > 0)
        {
            CGAchievementManager.SetAchievement(AchievementType.ReachMedalCount, amount);
        }

        if (OnPlayerDataUpdatedEvent != null)
        {
            OnPlayerDataUpdatedEvent(mInstance);
        }
        Save();
    }

    public int GetTotalMedals()
    {
        return TotalMedals;
    }
    #endregion Medals

    private static void OnAppPauseEvent(bool isPaused)
    {
        if (mInstance != null)
        {
            // On resume, the session count goes up and the start time is stamped. On pause,
            // elapsed time is computed and an analytics event is sent. Both paths then save the
            // session count through GSUserData.
            if (!isPaused)
            {
                //Increment session count
                UserData.pPlayer.IncrementSessionCount();

                //Mark start time
                UserData.pPlayer.sessionStartTime = TimeUtilities.GetEpochTime(System.DateTime.UtcNow);
            }
            else
            {
                //Calculate time spent in session
                long lTimeSpentInSession = TimeUtilities.GetEpochTime(System.DateTime.UtcNow) - UserData.pPlayer.sessionStartTime;

                Dictionary<string, object> lEventParameters = new Dictionary<string, object>()
                {
                    { CGAnalyticEventsData.pInstance.SessionTime, UserData.pPlayer.publicData[SESSION_COUNT_KEY] }
                };
                SelneRa.CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.StandardEvent, lEventParameters);
            }

            //Save player data
            GSUserData.SavePlayerData(new Dictionary<string, object>() { { SESSION_COUNT_KEY, UserData.pPlayer.publicData[SESSION_COUNT_KEY] } });
        }
    }


    #region PlayerData

    public static void SetPlayerData(GSData player, bool isNewPlayer, bool isFacebookLogin = false)
    {
        try
        {
            // Replaces mPlayer from the server JSON. Any exception is logged and swallowed, so a
            // failed parse leaves the earlier mPlayer and snapshot in place.
            mPlayer = ExtensionMethods.FromJson<LocalPlayerData>(player.JSON);
            mPlayer.SetIsNewPlayer(isNewPlayer);
                        
            mPreviousPlayerData = new PreviousPlayerData(mPlayer.softCurrency, mPlayer.hardCurrency, mPlayer.vipPoints, mPlayer.inventory, mPlayer.energyCurrent);

            // ensure that the leaderboards have been created before we try and retrieve the ranks
            if (isFacebookLogin && OnFacebookLinkedWithGamesparks != null)
            {
                OnFacebookLinkedWithGamesparks();
            }

            // Ads are turned off only by the presence of the "NoAds" key in publicData, whatever
            // value it holds.
            if (mPlayer.publicData.ContainsKey("NoAds"))
            {
                mPlayer.SetShowAds(false);
            }
            else
            {
                mPlayer.SetShowAds(true);
            }
        }
        catch (Exception e)
        {
            SelneRa.CGDebug.LogException(e, SelneRa.CGDebug.Priority.High);
        }
    }

    // Accessor methods for the GS player data
    public static string GetCountryGS()
    {
        return mPlayer.countryCode;
    }

    public static string GetNameGS()
    {
        return mPlayer.displayName;
    }

    public static string GetPlayerIDGS()
    {
        return mPlayer.playerId;
    }

    public static string GetPlayerBuddycodeGS()
    {
        return mPlayer.buddyCode;
    }

    public static Texture GetCountryFlagGS()
    {
        return GetCountryFlag(mPlayer.countryCode);
    }

    public static int GetHardcurrency()
    {
        return mPlayer.hardCurrency;
    }

    public static int GetSoftcurrency()
    {
        return mPlayer.softCurrency;
    }

    public static long GetDailyLoginNext()
    {
        return mPlayer.dailyLoginNext;
    }

    public static int GetVipPoint()
    {
        return mPlayer.vipPoints;
    }

    public static int GetVipTier()
    {
        return mPlayer.vipTier;
    }

    public static int GetDailyLoginToRedeem()
    {
        return mPlayer.dailyLoginToRedeem;
    }

    public static void AddDailyBagData(int[] dailyBagsNext, int[] dailyBagsProgress, int[] dailyBagsTier)
    {
        mPlayer.SetDailyBagData(dailyBagsNext, dailyBagsProgress, dailyBagsTier);
    }

    public static int GetDailyBagsNext()
    {
        int[]   lDailyNexts = mPlayer.dailyBagsNext;
        int     lIndex      = 0;
        int     lNext       = int.MaxValue;
        // Finds the smallest entry. Because of >=, ties go to the last index: [30, 10, 10] picks
        // index 2 and returns 10. An empty array throws at the final lookup.
        for (int i = 0; i < lDailyNexts.Length; i++)
        {
            if (lNext >= lDailyNexts[i])
            {
                lNext       = lDailyNexts[i];
                lIndex      = i;
            }
        }
        return lDailyNexts[lIndex];
    }

    public static int GetDailyBagsProgress()
    {
        // Uses the same smallest-next index into the parallel dailyBagsProgress array. Example:
        // next [30, 10, 10] with progress [1, 2, 3] returns 3.
        int[]   lDailyNexts = mPlayer.dailyBagsNext;
        int     lIndex      = 0;
        int     lNext       = int.MaxValue;
        for (int i = 0; i < lDailyNexts.Length; i++ )
        {
            if(lNext >= lDailyNexts[i])
            {
                lNext       = lDailyNexts[i];
                lIndex      = i;
            }
        }
        return mPlayer.dailyBagsProgress[lIndex];
    }
    public static int GetDailyBagsTiers()
    {
        // Always reads the tier of the first daily bag slot.
        return mPlayer.dailyBagsTier[0];
    }

    public static string GetLanguage()
    {
        return mPlayer.language;
    }
    public static long GetDailySpinnerNext()
    {
        return mPlayer.dailySpinnerNext;
    }

    public static int GetCurrentEnergy()
    {
        return mPlayer.energyCurrent;
    }

    public static int GetCurrentMaxEnergy()
    {
        return mPlayer.energyMax;
    }
    #endregion PlayerData

    // get player leaderboard
    public static string GetPlayerLeaderboard()
    {
        if (!string.IsNullOrEmpty(pPlayer.leagueLeaderboard))
        {
            // Returns the last dot-separated part. For example, "a.b.c" gives "c", and a name with
            // no dot is returned whole.
            string[] lLeaderboardConfig = pPlayer.leagueLeaderboard.Split('.');
            return lLeaderboardConfig[lLeaderboardConfig.Length - 1];
        }
        return null;
    }

    // get player age in days
    public static double GetDaysAged()
    {
        double  lDays = 0;

        long    lCurrectTime    = TimeUtilities.GetEpochTime(DateTime.UtcNow);
        // A missing firstLoginDate counts as 0, so the result becomes the days since the epoch.
        // The difference is treated as seconds.
        long    lDeltaTime      = lCurrectTime - pPlayer.firstLoginDate.GetValueOrDefault();

        // Rounds halves away from zero. Example: 129600 seconds is 1.5 days and gives 2.
        lDays = Math.Round(lDeltaTime / 86400f, MidpointRounding.AwayFromZero);

        return lDays;
    }

    #region Game Modes

    /// <summary>
    /// Container for the game mood BRADADEX data
    /// </summary>
    [Serializable]
    public class GameMode
    {
        /// <summary>
        /// Stores a mode's tiers as a list searched by tier number. Entries are added lazily by
        /// GetTierInfo.
        /// </summary>
        public GameType             _GameType;
        public List<Tier>           _Tiers = new List<Tier>();

        public GameMode() { }

        public GameMode(GameType gameType)
        {
            _GameType = gameType;
        }

        public GameMode.Tier GetTierInfo(int tier)
        {
            // An unknown tier number is created and appended, so this never returns null.
            GameMode.Tier      lTierInfo = _Tiers.Find(t => t.TierNo == tier);
            if (lTierInfo == null)
            {
                lTierInfo = new Tier(tier);
                _Tiers.Add(lTierInfo);
            }

            return lTierInfo;
        }

        public GameMode Clone()
        {
            // A shallow copy, so the clone shares the same _Tiers list.
            return MemberwiseClone() as GameMode;
        }

        [Serializable]
        public class Tier
        {
            /// <summary>
            /// Public fields so they are saved in the JSON. The read-only properties below expose
            /// them, and TotalLoses is derived rather than stored.
            /// </summary>
            public int      _mTierNo;
            public int      _mTotalMatches;
            public int      _mTotalMatchesCompleated;
            public int      _mWins;
            public int      _mMedalsWon;
            public Bag      _Bag;

            public Tier() { }

            public Tier(int tier)
            {
                _mTierNo = tier;
            }

            public int TierNo { get { return _mTierNo; } }
            public int TotalWins { get { return _mWins; } }
            public int TotalLoses { get { return _mTotalMatches - _mWins; } }
            public int TotalMatches { get { return _mTotalMatches; } }
            public int TotalCompleated { get { return _mTotalMatchesCompleated; } }
            public int MedalsWon { get { return _mMedalsWon; } }
            public Bag  pBag { get { return _Bag; } }

            public void AddWins(uint count)
            {
                //if we have won, then add to wins and total
                _mWins = _mWins + (int)count;

                AddTotalMatches(count);
            }

            /// <summary>
            /// Add a lose for current game mode, at the current tier
            /// </summary>
            /// <param name="count"></param>
            public void AddLose(uint count)
            {
                //if we have lose, just add to total
                AddTotalMatches(count);
            }

            public void AddMedals(int inMedals)
            {
                _mMedalsWon += inMedals;
            }

            public void AddMatchesCompleated(uint count)
            {
                _mTotalMatchesCompleated = _mTotalMatchesCompleated + (int)count;
            }

            public void ResetMedals()
            {
                // Clearing the bag makes the next GetTierBagForMode roll a new one for this tier.
                _mMedalsWon = 0;
                _Bag        = null;
            }

            public void AddTotalMatches(uint count)
            {
                _mTotalMatches = _mTotalMatches + (int)count;
            }

            public void SetBag(Bag inBag)
            {
                _Bag        = inBag;
            }

            public Tier Clone()
            {
                // A shallow copy, so _Bag still refers to the same Bag object.
                return MemberwiseClone() as Tier;
            }
        }
    }
    #endregion
}
