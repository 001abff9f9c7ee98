/*
 * Loads booster pricing from booster_data.xml, keeps per-type free charges and prices, and starts
 * powerups through a single scene instance that Awake assigns to Instance. Initialize must run
 * before activation. It stores the ball, spawn origin and look target and enables purchasing.
 * ActivatePowerup goes through _ActivatePowerup, which either uses up a free charge or sends the
 * buy to PurchaseBooster. Both paths end in HandleOnBoosterPurchased. That method starts a Retake
 * through MatchLogic, or calls InitPowerup to spawn the effect prefab and store it in
 * activePowerups keyed by type. Kick, goal, miss and scenario-end calls are passed on to the
 * stored effects, and Deinitialize clears the effects and the free charges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BRADADEX.WebService;
using System;

public class PowerupManager : MonoBehaviour
{
    public string _FireBallDescriptionText = "This is Fire Ball";
    public string _FreezeBallDescriptionText = "This is Freeze Ball";
    public string _MagnetBallDescriptionText = "This is Magnet Ball";
    public string _MultiBallDescriptionText = "This is Multi Ball";
    public string _RetakeDescriptionText = "This is Retake";

    /// <summary>
    /// Indexed by PowerupType value with an offset chosen per type group in InitPowerup, so the
    /// array order must follow that indexing.
    /// </summary>
    public GameObject[] powerupPrefabs;
    public PowerupAudioController powerupAudio = null;
    public Hud hud;
    public MatchLogic _MatchLogic;
    public PurchaseBooster _PurchaseBooster;
    /// <summary>
    /// Set only when booster_data.xml parses without an exception.
    /// </summary>
    private BoosterPricingData mData;
    /// <summary>
    /// Stays null until the pricing XML is parsed; IsReady and ResetPowerUpUses depend on this.
    /// </summary>
    private List<PowerUpUsageDetail> mPowerUpUsageDetails = null;
    public List<PowerUpUnLockData> _PowerUpUnLockData;
    public bool _HasCompletedApproachAnimation;

    /// <summary>
    /// Raised by InitPowerup for every type except BonusShot and Retake, and by
    /// ActivatePassiveBooster.
    /// </summary>
    public static event System.Action<PowerupType> OnPowerupActivated;
    /// <summary>
    /// Raised with false just before the purchase UI opens and with true when that UI closes.
    /// </summary>
    public static event System.Action<bool> OnOutOfCurrency;

    public List<PowerUpUsageDetail> pPowerUpUsageDetails { get { return mPowerUpUsageDetails; } }
    public BoosterPricingData pBoosterData { get { return mData; } }

    /// <summary>
    /// These static accessors read through Instance, so they need Awake to have run first.
    /// </summary>
    public static bool Initialized { get { return Instance.initialized; } }
    public static bool PurchasingEnabled { get { return Instance.purchasingEnabled; } }
    public static PowerupAudioController PowerupAudio { get { return Instance.powerupAudio; } }
    /// <summary>
    /// Remembered by _ActivatePowerup so that the later purchase callback knows which booster to
    /// start.
    /// </summary>
    public PowerupType mCurrentPowerUpType = PowerupType.Undefined;
    #region FREE POWERUPS
    private PowerupType freeType = PowerupType.Undefined;
    /// <summary>
    /// Free charges per type; activation takes one away before any price is charged.
    /// </summary>
    public Dictionary<PowerupType, int> freePowerUps = new Dictionary<PowerupType, int>();
    #endregion
    public static PowerupType FreeType { get { return Instance.freeType; } set { Instance.freeType = value; } }
    /// <summary>
    /// Copies the values into a new array, so later changes to the dictionary do not alter a
    /// snapshot already returned.
    /// </summary>
    public static PowerupEffect[] ActivePowerups
    {
        get
        {
            PowerupEffect[] activeEffects = new PowerupEffect[Instance.activePowerups.Count];
            Instance.activePowerups.Values.CopyTo(activeEffects, 0);
            return activeEffects;
        }
    }
    CurrencyType mCurrencyType;

    // -------------------------------------------------------

    public static PowerupManager Instance = null;
    /// <summary>
    /// Holds at most one effect per type. Dictionary.Add throws on a duplicate key, and the
    /// PowerupIsActive check in _ActivatePowerup prevents that.
    /// </summary>
    private Dictionary<PowerupType, PowerupEffect> activePowerups = null;
    private bool initialized = false;
    private bool purchasingEnabled = false;

    [HideInInspector]
    public Transform ball = null;
    [HideInInspector]
    public Transform originObject = null;
    [HideInInspector]
    public Vector3 lookAt = Vector3.zero;

    // --------- POWERUPS --------------------
    public Dictionary<PowerupType, int> powerupPrice;

    // ---------------------
    private bool mHasStartedHighlighting = false;

    /// <summary>
    /// While true, the HUD slot refresh after a purchase is skipped; every FSM state change resets
    /// it to false.
    /// </summary>
    private bool mIsClimaxActive;

    // Is this player an observer of this match(If it is the opponent)
    private static bool mIsObserver = false;
    /// <summary>
    /// True once the pricing XML has been parsed.
    /// </summary>
    public bool IsReady()
    {
        return !(mPowerUpUsageDetails == null);
    }
    /// <summary>
    /// Builds a free-charge list from the counts stored in UserData under the FireBall, FreezeBall
    /// and MultiBall names, keeping only positive counts. For example, FireBall 2 and FreezeBall 0
    /// give one entry, FireBall with 2. Passing inUpdate false merges these into the current free
    /// charges without clearing them and without recomputing prices.
    /// </summary>
    public static void FetchBoosters()
    {
        List<MatchData.FreePowerup> freePowerupList = null;

        // Reused for each of the three keys; a key that is missing leaves that type out of the
        // list.
        Int32 _freeBooster = 0;

        if (UserData.HasKey(PowerupType.FireBall.ToString()))
        {
            _freeBooster = UserData.GetInt(PowerupType.FireBall.ToString(), 0);
            if (_freeBooster > 0)
            {
                freePowerupList = new List<MatchData.FreePowerup>();
                MatchData.FreePowerup _booster = new MatchData.FreePowerup();
                _booster.powerupType = PowerupType.FireBall;
                _booster.count = _freeBooster;
                freePowerupList.Add(_booster);
            }
        }

        if (UserData.HasKey(PowerupType.FreezeBall.ToString()))
        {
            _freeBooster = UserData.GetInt(PowerupType.FreezeBall.ToString(), 0);
            if (_freeBooster > 0)
            {
                if (freePowerupList == null)
                {
                    freePowerupList = new List<MatchData.FreePowerup>();
                }
                MatchData.FreePowerup _booster = new MatchData.FreePowerup();
                _booster.powerupType = PowerupType.FreezeBall;
                _booster.count = _freeBooster;
                freePowerupList.Add(_booster);
            }
        }

        if (UserData.HasKey(PowerupType.MultiBall.ToString()))
        {
            _freeBooster = UserData.GetInt(PowerupType.MultiBall.ToString(), 0);
            if (_freeBooster > 0)
            {
                if (freePowerupList == null)
                {
                    freePowerupList = new List<MatchData.FreePowerup>();
                }
                MatchData.FreePowerup _booster = new MatchData.FreePowerup();
                _booster.powerupType = PowerupType.MultiBall;
                _booster.count = _freeBooster;
                freePowerupList.Add(_booster);
            }
        }

        // When no stored count is positive, the list stays null and nothing changes.
        if (freePowerupList != null)
        {
            FreePowerUps(freePowerupList.ToArray(), false);
        }
    }
    /// <summary>
    /// With inUpdate true, the whole free-charge table is replaced and prices are recomputed. With
    /// false, entries are merged in. A null list with inUpdate true just empties the table, and
    /// Deinitialize relies on this.
    /// </summary>
    public static void FreePowerUps(MatchData.FreePowerup[] powerupList, bool inUpdate = true)
    {
        if (inUpdate)
        {
            Instance.freePowerUps.Clear();
        }

        if (powerupList != null)
        {
            for (int i = 0; i < powerupList.Length; ++i)
            {
                //convert from webservice powerup to custom powerup list
                Instance.freePowerUps[powerupList[i].powerupType] = powerupList[i].count;
            }
        }

        if (inUpdate)
        {
            Instance.UpdatePowerupsPrice();
        }
    }
    /// <summary>
    /// Instance is assigned first because every static member reads through it.
    /// </summary>
    void Awake()
    {
        Instance = this;

        activePowerups = new Dictionary<PowerupType, PowerupEffect>();

        SelneRa.ResourceManager.Load("booster_data.xml", OnBoosterDataLoaded, SelneRa.ResourceManager.ResourceType.Text);

        if (_PurchaseBooster != null)
        {
            _PurchaseBooster.OnBoosterPurchased += HandleOnBoosterPurchased;
        }

        // If the pricing load callback has not yet filled mPowerUpUsageDetails, ResetPowerUpUses
        // returns without setting any price.
        UpdatePowerupsPrice();

        PrototypePlayer.OnKickImpactTrigger += HandleOnKickImpactTrigger;

        Singleton<PlayerIOManager>.Instance.fsm.OnStateChange += HandleOnStateChange;
        MatchLogic.OnClimaxActivated += HandleOnClimaxActivated;
    }

    void HandleOnClimaxActivated(bool inIsClimaxActive)
    {
        mIsClimaxActive = inIsClimaxActive;
    }

    /// <summary>
    /// Power-up slots are refreshed only when the FSM's current state is named "Single Player", but
    /// the climax flag is cleared on any change.
    /// </summary>
    void HandleOnStateChange()
    {
        if (Singleton<PlayerIOManager>.Instance.fsm.current.name == "Single Player")
        {
            hud.powerUpPanel.UpdateAllPowerUpSlots();
        }
        mIsClimaxActive = false;
    }

    void HandleOnKickImpactTrigger()
    {
        DisableBoosterHighlight();
    }

    public void DisableBoosterHighlight()
    {
        mHasStartedHighlighting = false;
    }

    /// <summary>
    /// Parses the loaded XML into mData and the usage details. A parse exception starts the load
    /// again with the extra true argument. An ERROR event does nothing, so the details stay null
    /// and IsReady stays false.
    /// </summary>
    void OnBoosterDataLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserdata)
    {
        switch (inEvent)
        {
            case SelneRa.ResourceEvent.COMPLETE:
                try
                {
                    mData = Utilities.DeserializeFromXml<BoosterPricingData>((string)inObject, inURL, true);
                    mPowerUpUsageDetails = mData._BoosterData;
                }
                catch (Exception) //incase error occured while parsing
                {
                    //force to get from server
                    SelneRa.ResourceManager.Load("booster_data.xml", OnBoosterDataLoaded, SelneRa.ResourceManager.ResourceType.Text, null, true);
                }
                break;
            case SelneRa.ResourceEvent.ERROR:
                break;
        }

    }

    #region FREE POWERUP
    /// <summary>
    /// Each booster's uses start again and its price goes back to the first cost step; a booster
    /// the player holds free costs nothing.
    /// </summary>
    private void ResetPowerUpUses()
    {
        // Without pricing data no price entries are written.
        if (mPowerUpUsageDetails == null)
        {
            return;
        }
        if (powerupPrice == null)
        {
            powerupPrice = new Dictionary<PowerupType, int>();
        }
        foreach (PowerUpUsageDetail detail in mPowerUpUsageDetails)
        {
            detail.ResetUses();
            int free = 0;
            freePowerUps.TryGetValue(detail._Type, out free);
            // For example, one free charge gives a price of 0; no free charge with cost steps of
            // 50 and then 100 gives 50.
            powerupPrice[detail._Type] = (free > 0 || detail._CostDetail == null || detail._CostDetail.Count == 0) ? 0 : detail._CostDetail[0]._Cost;
        }
    }
    #endregion
	#region POWER UPS
    /// <summary>
    /// Calls ResetPowerUpUses, so each price refresh also restarts the usage counts of every
    /// booster.
    /// </summary>
    private void UpdatePowerupsPrice()
    {
        ResetPowerUpUses();
    }

    /// <summary>
    /// A null originObject falls back to the ball, so prefabs then spawn at the ball's position and
    /// rotation.
    /// </summary>
    public static void Initialize(Transform ball, Transform originObject, Vector3 lookAt)
    {
        Instance.ball = ball;
        if (originObject == null)
        {
            Instance.originObject = ball;
        }
        else
        {
            Instance.originObject = originObject;
        }
        Instance.lookAt = lookAt;
        Instance.purchasingEnabled = true;
        Instance.mHasStartedHighlighting = false;
        Instance.initialized = true;
    }

    /// <summary>
    /// Effects are cleaned up before the references are dropped. FreePowerUps(null) with its
    /// default inUpdate true empties the free charges and recomputes prices.
    /// </summary>
    public static void Deinitialize()
    {
        Clear();
        Instance.initialized = false;
        Instance.ball = null;
        Instance.originObject = null;
        Instance.purchasingEnabled = false;
        Instance.lookAt = Vector3.zero;
        Instance._HasCompletedApproachAnimation = false;
        Instance.DisableBoosterHighlight();
        FreePowerUps(null);
    }

    static public void DisablePurchasing()
    {
        Instance.purchasingEnabled = false;
    }

    public void EnablePurchasing()
    {
        Instance.purchasingEnabled = true;
    }
    
    /// <summary>
    /// Maps a game item ability to a powerup type. Ghost gives FireBall, MultiBall gives
    /// MultiBallCurveCone and Slow gives Slacken. Any ability not listed gives Undefined.
    /// </summary>
    public PowerupType GetPowerupTypeForGameItemType (GameItem.AbilityType gameItemAbility)
    {
        PowerupType _Type = PowerupType.Undefined;

        if (gameItemAbility == GameItem.AbilityType.EagleEye)
        {
            _Type = PowerupType.EagleEye;
        }
        else if (gameItemAbility == GameItem.AbilityType.Freeze)
        {
            _Type = PowerupType.FreezeBall;
        }
        else if (gameItemAbility == GameItem.AbilityType.Ghost)
        {
            _Type = PowerupType.FireBall;
        }
        else if (gameItemAbility == GameItem.AbilityType.MirrorImage)
        {
            _Type = PowerupType.Mirror;
        }
        else if (gameItemAbility == GameItem.AbilityType.MultiBall)
        {
            _Type = PowerupType.MultiBallCurveCone;
        }
        else if (gameItemAbility == GameItem.AbilityType.Slow)
        {
            _Type = PowerupType.Slacken;
        }
        else if (gameItemAbility == GameItem.AbilityType.AeroDynamic)
        {
            _Type = PowerupType.AeroDynamic;
        }
        else if (gameItemAbility == GameItem.AbilityType.Banana)
        {
            _Type = PowerupType.Banana;
        }
        else if (gameItemAbility == GameItem.AbilityType.Teleport)
        {
            _Type = PowerupType.Teleport;
        }

        return _Type;
    }

    /// <summary>
    /// Moves the price to the cost step indexed by the used count, but only while the price is
    /// above zero, so a free booster stays free. Once the count passes the last step, the last
    /// price stays. For example, steps 50, 100 and 200 with one use give 100.
    /// </summary>
    private void UpdatePowerupPrice(PowerupType powerup, PowerUpUsageDetail inDetails)
    {
        if (powerupPrice[powerup] > 0 && inDetails.GetUsedCount() < inDetails._CostDetail.Count)
        {
            powerupPrice[powerup] = inDetails._CostDetail[inDetails.GetUsedCount()]._Cost;
        }
    }

    /// <summary>
    /// Initializes and then activates with price 0, so this path never opens the purchase panel.
    /// </summary>
    static public void ActivatePowerup(PowerupType pType, bool forceFree, Transform ball, Transform originObject, Vector3 lookAt)
    {
        Initialize(ball, originObject, lookAt);
        ActivatePowerup(pType, 0, forceFree);
    }

    static public void ActivatePowerup(PowerupType pType, int price, bool forceFree, bool isObserver = false)
    {
        // Stored before activation so that InitPowerup, which runs later, sees it.
        PowerupManager.mIsObserver = isObserver;
        if (Instance.mHasStartedHighlighting)
        {
            Instance.DisableBoosterHighlight();
        }

        Instance._ActivatePowerup(pType, price, forceFree);
        if (SelneRa.CGDebug.CanLog(SelneRa.CGDebug.Mask.Gameplay))
        {
        }
    }

    /// <summary>
    /// Only five types have description text; any other type passes an empty string to the purchase
    /// panel.
    /// </summary>
    private string GetDescriptionText(PowerupType inType)
    {        
        string _Result = string.Empty;
        switch (inType)
        {
            case PowerupType.FireBall:
                _Result = _FireBallDescriptionText;
                break;
            case PowerupType.FreezeBall:
                _Result = _FreezeBallDescriptionText;
                break;
            case PowerupType.MagnetBall:
                _Result = _MagnetBallDescriptionText;
                break;
            case PowerupType.MultiBall:
                _Result = _MultiBallDescriptionText;
                break;
            case PowerupType.Retake:
                _Result = _RetakeDescriptionText;
                break;
        }
        return _Result;
    }

    /// <summary>
    /// Returns with only a warning if the type is already active, if Initialize has not run, or if
    /// purchasing is disabled. The active check comes first.
    /// </summary>
    private void _ActivatePowerup(PowerupType pType, int price, bool forceFree)
    {
        pmDebug();

        if (PowerupIsActive(pType))
        {
            Debug.LogWarning(pType + "powerup already active");
            return;
        }
        if (!initialized)
        {
            Debug.LogWarning("Powerup manager not initialized before use");
            return;
        }
        if (!purchasingEnabled)
        {
            Debug.LogWarning("Purchasing not enabled");
            return;
        }
        mCurrentPowerUpType = pType;
        // Audio is initialized only when the first effect of a round starts; Clear de-initializes
        // it.
        if(Instance.activePowerups.Count <= 0)
        {
            powerupAudio.Init();
        }

        // A free charge held is used up; else a booster with a price is bought through the purchase
        // panel, whose answer comes back to HandleOnBoosterPurchased.
        int free = 0;
        freePowerUps.TryGetValue(pType, out free);
        // A free charge is used up even when forceFree is set, so forceFree does not save charges.
        if (free > 0)
        {
            freePowerUps[pType] = free - 1;
        }
        else if (!forceFree && price > 0 && _PurchaseBooster != null)
        {
            mCurrencyType = mPowerUpUsageDetails.Find(d => d._Type == pType)._CostDetail[0]._CurrencyType;
            _PurchaseBooster.BuyBooster(mCurrencyType, price, GetDescriptionText(pType));
            return;
        }
        // Calls the same path a successful purchase takes, with a success result.
        HandleOnBoosterPurchased(true, true);
    }

    /// <summary>
    /// On success, Retake goes to MatchLogic only when a mulligan is allowed, and any other type is
    /// spawned. On failure, a BOT match that is not using hard currency shows the loading cursor
    /// and opens the purchase UI after half a second.
    /// </summary>
    void HandleOnBoosterPurchased(bool inResult, bool inFree = false)
    {        
        if (inResult)
        {
            if (mCurrentPowerUpType != PowerupType.Retake)
            {
                InitPowerup(mCurrentPowerUpType);
                if (hud != null && hud.powerUpPanel != null)
                {
                    if(!mIsClimaxActive)
                        hud.powerUpPanel.UpdatePowerUpSlot();
                }                
            }
            else
            {
                // A Retake never creates an effect, so it is never stored in activePowerups.
                if (_MatchLogic != null && _MatchLogic.CanMulligan())
                {
                    if (_MatchLogic != null) _MatchLogic.ActivateRetake(inResult);
                    if (hud != null && hud.mulliganPanel != null)
                    {
                        if(!mIsClimaxActive)
                            hud.mulliganPanel.UpdateUI();
                    }
                    CGGooglePlayAchievementManager.Instance.IncrementAchievement(CGAchievements.ID.COMBO_BUSTER, 1);
                }
            }            
        }
        else
        {
            if (mCurrencyType != CurrencyType.HardCurrency && StageManager.CurrentMatchType == MatchType.BOT)
            {
                UiLoadingCursor.Show(true);
                StartCoroutine(PopupPurchasePanel(0.5f));
            }
        }
    }

    /// <summary>
    /// Waits, hides the cursor, reports out-of-currency with false, then opens the purchase UI,
    /// whose close callback reports true.
    /// </summary>
    IEnumerator PopupPurchasePanel(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        UiLoadingCursor.Show(false);
        OnOutOfCurrency(false);
        Singleton<PurchaseManager>.Instance.ShowPurchaseUI(mCurrencyType, OnPurchaseUiClosed);
    }
    private void OnPurchaseUiClosed()
    {
        OnOutOfCurrency(true);
    }
    /// <summary>
    /// ComboBooster spawns nothing and is not stored, so it can be started again while another
    /// booster is active. BonusShot uses prefab index value minus 1 and is neither recorded nor
    /// announced. The seven listed types use value minus 2 and are announced but not recorded.
    /// Every other type uses the value itself, is recorded in powerupsUsed, and is announced before
    /// its effect is initialized.
    /// </summary>
    private void InitPowerup(PowerupType pType)
    {
        if (pType == PowerupType.ComboBooster)
        {
            if (PowerupManager.OnPowerupActivated != null)
            {
                PowerupManager.OnPowerupActivated(pType);
            }
            StageManager.matchStateData.matchScoreRecord.powerupsUsed.Add(pType);
            CGGooglePlayAchievementManager.Instance.IncrementAchievement(CGAchievements.ID.COMBO_BOOSTERS, 1);
        }
        else if (pType == PowerupType.BonusShot)
        {
            GameObject ps = GameObject.Instantiate(powerupPrefabs[(int)pType - 1]
, originObject.position, originObject.rotation) as GameObject;
            PowerupEffect pe = ps.GetComponent<PowerupEffect>();
            activePowerups.Add(pType, pe);
            pe.Initialize(ball, originObject, lookAt);
        }
        else if ((pType == PowerupType.Slacken) ||
            (pType == PowerupType.EagleEye) ||
            (pType == PowerupType.MultiBallCurveCone) ||
            (pType == PowerupType.Mirror) ||
            (pType == PowerupType.AeroDynamic) ||
            (pType == PowerupType.Banana) ||
            (pType == PowerupType.Teleport)
            )
        {
            GameObject ps = GameObject.Instantiate(powerupPrefabs[(int)pType - 2]
, originObject.position, originObject.rotation) as GameObject;
            PowerupEffect pe = ps.GetComponent<PowerupEffect>();
            activePowerups.Add(pType, pe);
            pe.Initialize(ball, originObject, lookAt);
            if(pType == PowerupType.MultiBallCurveCone)
                (pe as MultiBallCurveCone).SendOpponentsMessageToInstantiateMe();

            if (PowerupManager.OnPowerupActivated != null)
            {
                PowerupManager.OnPowerupActivated(pType);
            }
            // The local player owns the effect unless this activation was for an observed
            // opponent.
            ps.GetComponent<NetworkPowerHandler>()._IsMine = !mIsObserver;
        }
        else
        {
            GameObject ps = GameObject.Instantiate(powerupPrefabs[(int)pType]
, originObject.position, originObject.rotation) as GameObject;
            StageManager.matchStateData.matchScoreRecord.powerupsUsed.Add(pType);
            PowerupEffect pe = ps.GetComponent<PowerupEffect>();
            activePowerups.Add(pType, pe);
            if (PowerupManager.OnPowerupActivated != null)
            {
                PowerupManager.OnPowerupActivated(pType);
            }
            pe.Initialize(ball, originObject, lookAt);
            // In this last group, only FireBall and FreezeBall set network ownership.
            if (pType == PowerupType.FireBall || pType == PowerupType.FreezeBall)
            {
                if (mIsObserver)
                {
                    ps.GetComponent<NetworkPowerHandler>()._IsMine = false;
                }
                else
                {
                    ps.GetComponent<NetworkPowerHandler>()._IsMine = true;
                }
            }
            if (pType == PowerupType.FireBall) CGGooglePlayAchievementManager.Instance.IncrementAchievement(CGAchievements.ID.WOOZ_BALL, 1);
            else if (pType == PowerupType.FreezeBall) CGGooglePlayAchievementManager.Instance.IncrementAchievement(CGAchievements.ID.BRR_BALL, 1);

        }
    }

    /// <summary>
    /// Passes the kick on to each stored effect and skips null entries.
    /// </summary>
    public static void HandleOnKick()
    {
        if (Instance.activePowerups != null)
        {
            foreach (PowerupEffect pe in Instance.activePowerups.Values)
            {
                if (pe != null)
                {
                    pe.HandleOnKick();
                }
            }
        }
    }

    public static void HandleOnGoal()
    {
        if (Instance.activePowerups != null)
        {
            foreach (PowerupEffect pe in Instance.activePowerups.Values)
            {
                if (pe != null)
                {
                    pe.HandleOnGoal();
                }
            }
        }
    }

    /// <summary>
    /// Unlike the kick and goal handlers, this one has no null checks on the dictionary or its
    /// entries.
    /// </summary>
    public static void HandleOnMiss()
    {
        foreach (PowerupEffect pe in Instance.activePowerups.Values)
        {
            pe.HandleOnMiss();
        }
    }

    public static void HandleScenarioEnd()
    {
        foreach (PowerupEffect pe in Instance.activePowerups.Values)
        {
            pe.HandleEndScenario();
        }
    }

    /// <summary>
    /// Matches the exact runtime type only, so a subclass of T does not count. Returns the first
    /// match in dictionary order, or null.
    /// </summary>
    public static PowerupEffect FindFirstPowerupOfType<T>()
    {
        foreach (PowerupEffect pe in Instance.activePowerups.Values)
        {
            if (pe.GetType() == typeof(T))
            {
                return pe;
            }
        }
        return null;
    }

    /// <summary>
    /// Does nothing when Instance or the dictionary is missing. Each effect cleans up first, then
    /// audio is de-initialized, then the dictionary is emptied.
    /// </summary>
    static public void Clear()
    {
        if (Instance != null && Instance.activePowerups != null)
        {
            string _Message = string.Empty;
            foreach (PowerupEffect _Effect in Instance.activePowerups.Values)
            {
                _Message += "\n" + _Effect.type;
            }

            foreach (PowerupEffect pe in Instance.activePowerups.Values)
            {
                pe.Cleanup();
            }
            PowerupAudio.DeInit();
            Instance.activePowerups.Clear();
        }
    }

    static public bool PowerupIsActive(PowerupType pType)
    {
        return Instance.activePowerups.ContainsKey(pType);
    }

    /// <summary>
    /// Walks every PowerupType value, so it returns true as soon as any effect is stored.
    /// </summary>
    public bool IsPowerActive()
    {
        foreach (PowerupType pType in Enum.GetValues(typeof(PowerupType)))
        {
            if (Instance.activePowerups.ContainsKey(pType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same check as PowerupIsActive, but returns false instead of failing when Instance or its
    /// dictionary is null.
    /// </summary>
    public bool IsPowerUpUsed(PowerupType pType)
    {
        if (Instance != null && Instance.activePowerups != null)
        {
            return Instance.activePowerups.ContainsKey(pType);
        }
        else
            return false;
    }

    #endregion
    void Update()
    {

    }

    void pmDebug()
    {
    }

    /// <summary>
    /// Only raises OnPowerupActivated. No charge, price, prefab or activePowerups entry is
    /// involved.
    /// </summary>
    public static void ActivatePassiveBooster(PowerupType inType)
    {
        if (PowerupManager.OnPowerupActivated != null)
        {
            PowerupManager.OnPowerupActivated(inType);
        }
    }
}
