/*
 * Drives the top bar's currency labels, energy bar and store shortcuts. There are two label sets,
 * one for the main menu and one for the carrier map. mIsInMainScene, set by
 * OnCarrierMapLoadedUnloaded, decides which set currency updates write to. OnEnable and OnDisable
 * attach and detach the currency and energy handlers, so the bar follows changes only while
 * active. Animated updates count from UserData.pPreviousPlayerData to the current balances, then
 * make the current balances the new baseline.
 */
using System.Collections;
using UnityEngine;

public class UiTopBar : GuiSingleton<UiTopBar>
{
    public UIButton _Settings;

    private EnergyManager mEnergyManager;
    private int mCashOnHiding;
    private int mGoldOnHiding;

    public UILabel _LabelSoftCurrency;
    public UILabel _LabelHardCurrency;
    public UILabel _LabelSoftCurrencyCarrier;
    public UILabel _LabelHardCurrencyCarrier;

    public UIWidget _MainContainer;
    public UIWidget _CarrierContainer;

    public ParticleFlow _CoinParticle;
    public ParticleFlow _CashParticle;

    public UILabel _LabelEnergy;
    public UIProgressBar _EnergyProgress;

    /// <summary>
    /// Raises the bar this many units above showPosition on devices that MobileUtilities reports as
    /// an iPhone X.
    /// </summary>
    [SerializeField] private int iPhoneXTopBarOffset = 50;

    private bool mIsInMainScene = true;

    /// <summary>
    /// While false, plain currency updates are ignored, but animated updates still run.
    /// </summary>
    private bool mUpdateCurrency = true;

    public bool pUpdateCurrency
    {
        get { return mUpdateCurrency; }
        set { mUpdateCurrency = value; }
    }

    #region Action
    /// <summary>
    /// Writes the balances to the main-scene or the carrier-map labels, as AnimationUI does, unless
    /// updates are held (pUpdateCurrency) while a reward is shown.
    /// </summary>
    private void OnCurrencyUpdateUI()
    {
        if (!mUpdateCurrency)
        {
            return;
        }

        if (mIsInMainScene)
        {
            _LabelSoftCurrency.text = UserData.pPlayer.softCurrency.ToString();
            _LabelHardCurrency.text = UserData.pPlayer.hardCurrency.ToString();
        }
        else
        {
            _LabelSoftCurrencyCarrier.text = UserData.pPlayer.softCurrency.ToString();
            _LabelHardCurrencyCarrier.text = UserData.pPlayer.hardCurrency.ToString();
        }
    }
    #endregion

    public void OnClickSettings()
    {
        BRADADEX.UI.SettingsPanel.ShowSettingsPanel();
    }

    #region Energy

    private void OnEnergyUpdated(int currentEnergy, int maxEnergy)
    {
        // Float division gives the fill fraction: 3 of 5 energy gives 0.6 and the label 3/5.
        _EnergyProgress.value = (float)currentEnergy / maxEnergy;
        _LabelEnergy.text = currentEnergy.ToString() + '/' + maxEnergy.ToString();
    }

    #endregion

    protected override void Awake()
    {
        base.Awake();
        transform.localPosition = showPosition;

        if (MobileUtilities.IsIPhoneX())
        {
            transform.localPosition = showPosition + Vector3.up * iPhoneXTopBarOffset;
        }

        // The bar starts hidden; its handlers are attached in OnEnable once it is shown.
        gameObject.SetActive(false);
    }

    void Start()
    {
        if (mEnergyManager == null)
        {
            mEnergyManager = EnergyManager.GetInstance();
            mEnergyManager.OnEnergyUpdate += OnEnergyUpdated;
        }

        UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;
        OnEnergyUpdated(mEnergyManager.EnergyCount, mEnergyManager.MaxEnergy);

        UiMainMenu.AddListener(OnMainMenuLoaded);
    }

    private void OnFacebookLinkedWithGamesparks()
    {
        // A time of zero makes AnimationUI jump to the current balances in its first frame.
        // Unsubscribing afterwards limits this refresh to the first link event.
        OnCurrencyUpdateWithAnimationUI(0.0f);
        UserData.OnFacebookLinkedWithGamesparks -= OnFacebookLinkedWithGamesparks;
    }

    private void OnMainMenuLoaded()
    {
        _LabelSoftCurrency.text = UserData.pPlayer.softCurrency.ToString();
        _LabelHardCurrency.text = UserData.pPlayer.hardCurrency.ToString();

        if (!_Settings.gameObject.activeSelf)
            _Settings.gameObject.SetActive(true);


    }
    public void OnCarrierMapLoadedUnloaded(bool isLoaded)
    {
        // The two containers are exclusive: loading the carrier map shows only the carrier labels,
        // and unloading it shows only the main ones.
        _MainContainer.gameObject.SetActive(!isLoaded);

        _CarrierContainer.gameObject.SetActive(isLoaded);

        mIsInMainScene = !isLoaded;

        // Refreshes the label set that is now visible right away, subject to pUpdateCurrency.
        OnCurrencyUpdateUI();

        if (mEnergyManager == null)
        {
            mEnergyManager = EnergyManager.GetInstance();
            mEnergyManager.OnEnergyUpdate += OnEnergyUpdated;
        }
        OnEnergyUpdated(mEnergyManager.EnergyCount, mEnergyManager.MaxEnergy);
    }

    protected override void OnShown()
    {
        base.OnShown();
    }

    void OnCurrencyUpdateWithAnimationUI(float animationTime)
    {
        // While the bar is inactive no coroutine can start, so only the baseline moves to the
        // current balances and the next animation counts from there.
        if (!gameObject.activeSelf)
        {
            UserData.pInstance.UpdatePreviousPlayerData();
            return;
        }
        StartCoroutine(AnimationUI(animationTime));
    }

    IEnumerator AnimationUI(float animationTime)
    {
        // Example: an animationTime of 1 gives speed 1 and a hold of 0.7 seconds. With 0, speed is
        // infinite and the hold is 0, so the first frame's Lerp factor clamps to 1 and the labels
        // show the final balances at once.
        float speed = 1.0f / animationTime;
        float currentTime = 0.0f;

        bool waitForTrigger = false;
        bool triggerCash = false;
        bool triggerGold = false;
        float waitForTriggerTime = animationTime * 0.7f;

        if (UserData.pPlayer.softCurrency > UserData.pPreviousPlayerData.softCurrency)
        {
            waitForTrigger = true;
            triggerCash = true;
        }

        if (UserData.pPlayer.hardCurrency > UserData.pPreviousPlayerData.hardCurrency)
        {
            waitForTrigger = true;
            triggerGold = true;
        }

        while (currentTime <= animationTime)
        {
            currentTime += Time.deltaTime;

            // Only when a balance rose do the labels keep their old values for the first 70% of
            // the time. They then jump to about 70% of the way, so 100 to 200 soft currency shows
            // roughly 170.
            if (waitForTrigger && currentTime <= waitForTriggerTime)
            {
                yield return null;
                continue;
            }

            // Each trigger is sent once, on the first frame past the hold.
            if (triggerCash)
            {
                _Animator.SetTrigger("CashCollect");
                triggerCash = false;
            }

            if (triggerGold)
            {
                _Animator.SetTrigger("CoinCollect");
                triggerGold = false;
            }

            if (mIsInMainScene)
            {
                // Mathf.Lerp clamps its factor to 0..1, so the last frame, where currentTime may
                // exceed animationTime, still lands exactly on the current balance.
                _LabelSoftCurrency.text =
                    Mathf.RoundToInt(Mathf.Lerp(UserData.pPreviousPlayerData.softCurrency,
                    UserData.pPlayer.softCurrency, currentTime * speed)).ToString();

                _LabelHardCurrency.text =
                    Mathf.RoundToInt(Mathf.Lerp(UserData.pPreviousPlayerData.hardCurrency,
                    UserData.pPlayer.hardCurrency, currentTime * speed)).ToString();
            }
            else
            {
                _LabelSoftCurrencyCarrier.text =
                    Mathf.RoundToInt(Mathf.Lerp(UserData.pPreviousPlayerData.softCurrency,
                    UserData.pPlayer.softCurrency, currentTime * speed)).ToString();

                _LabelHardCurrencyCarrier.text =
                    Mathf.RoundToInt(Mathf.Lerp(UserData.pPreviousPlayerData.hardCurrency,
                    UserData.pPlayer.hardCurrency, currentTime * speed)).ToString();
            }

            yield return null;
        }
        // Moving the baseline only after the loop keeps the interpolation range fixed for the
        // whole animation.
        UserData.pInstance.UpdatePreviousPlayerData();
    }

    public void OnGoldClick()
    {
        GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.STORE, StoreType.HARDCURRENCY);
    }

    public void OnCashClick()
    {
        GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.STORE, StoreType.SOFTCURRENCY);
    }

    public void OnEnergyClick()
    {
        GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.STORE, StoreType.ENERGY);
    }

    private void OnEnable()
    {
        if (UserData.pInstance != null)
        {
            UserData.pInstance.OnCurrencyUpdate += OnCurrencyUpdateUI;
            UserData.pInstance.OnCurrencyUpdateWithAnimation += OnCurrencyUpdateWithAnimationUI;
        }

        mEnergyManager = EnergyManager.GetInstance();
        // Removing before adding keeps a single registration, even though Start and
        // OnCarrierMapLoadedUnloaded may also subscribe.
        mEnergyManager.OnEnergyUpdate -= OnEnergyUpdated;
        mEnergyManager.OnEnergyUpdate += OnEnergyUpdated;
        OnEnergyUpdated(mEnergyManager.EnergyCount, mEnergyManager.MaxEnergy);
    }

    private void OnDisable()
    {
        if (UserData.pInstance != null)
        {

            UserData.pInstance.OnCurrencyUpdate -= OnCurrencyUpdateUI;
            UserData.pInstance.OnCurrencyUpdateWithAnimation -= OnCurrencyUpdateWithAnimationUI;
        }

        // Unlike in OnEnable, the instance is checked for null here before unsubscribing.
        if (EnergyManager.GetInstance() != null)
            EnergyManager.GetInstance().OnEnergyUpdate -= OnEnergyUpdated;
    }

    public void ShowCoinAnimation(bool isCash, bool isCoin)
    {
        if (isCoin)
            _CoinParticle.Play();

        if (isCash)
            _CashParticle.Play();
    }

}
