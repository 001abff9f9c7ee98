/*
 * Daily spinner UI. UISpinController is a single instance: once the catalog loads, it works out
 * the seconds until the next spin and ticks them down each second through OnUpdateTime. On click
 * it loads the spin panel. UISpinPanel's OnSpinStart asks the controller to redeem a spin while
 * the Wheel starts turning. The reply travels from the controller to RewardDataRecieve and then to
 * Wheel.OnRewardDataRecieve, which sets the stop angle and callback. A successful stop opens
 * SpinnerRewardPopUp, whose OK button grants the reward and re-arms the timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using BRADADEX.WebService;
using SelneRa.UI.Spinner;
using SelneRa.UI;

public class DailySpinAnimate : MonoBehaviour
{
	public TweenScale _Tweener;
	public GameObject _TimeObj;

	/// <summary>
	/// Plays the scale tween forward once while the time object is hidden, using the tween's
	/// enabled flag as the "already playing" marker. Once the time object shows again, the scale
	/// snaps back to the tween's start and the tween is disabled.
	/// </summary>
	void Update()
	{
		if (!_TimeObj.activeSelf)
		{
		   if (!_Tweener.enabled)
		  {
			   _Tweener.enabled = true;
			   _Tweener.PlayForward();
		   }
		}else if(_Tweener.enabled){
			_Tweener.ResetToBeginning();
			_Tweener.transform.localScale = _Tweener.from;
			_Tweener.enabled = false;
		}
	}
}


public class SpinnerRewardPopUp : GuiPanel
{

    public CGWidget _GeneralReward;
    public UISpinPanel _SpinPanel;
    private Rewards mReward;

    public void ShowRewards(Rewards reward)
    {
        Show(true);
        _GeneralReward.gameObject.SetActive(true);
        GenaralReward(reward);
    }


    /// <summary>
    /// Keeps the reward for OnOkayClicked. The loop breaks after the first key, so only one
    /// currency is shown: soft currency as CASH with the cash icon, anything else as GOLD.
    /// </summary>
    private void GenaralReward(Rewards rewards)
    {
        mReward = rewards;
        foreach (Currencies rewardType in rewards.currencies.Keys)
        {
            _GeneralReward._Sprite.spriteName = ((int)rewardType == (int)Currencies.softCurrency) ? "CashIcon" : "CoinIcon 1";
            _GeneralReward.SetText(rewards.currencies[rewardType].ToString() + " " + ((int)rewardType == (int)Currencies.softCurrency ? "CASH" : "GOLD"), true);
            break;
        }
    }

    /// <summary>
    /// Grants the reward stored by the last ShowRewards, and arms the spin panel so the next
    /// negative timer tick re-enables spinning.
    /// </summary>
    public void OnOkayClicked()
    {
        gameObject.SetActive(false);
        _SpinPanel.SetResetTimer();
        UserData.pInstance.AddRewards(mReward, false);
    }
}

namespace SelneRa.UI.Spinner
{
	public class UIInfoPanel : GuiPanel
	{

		public UIRewardSelectPanel _RewardSelectPanel;

		public void Set(DailySpinner spinner)
		{
			_RewardSelectPanel.Init(spinner);
		}

		public override void Show(bool animate = true)
		{
			// The GameObject is activated first, so the panel is active when base.Show runs.
			gameObject.SetActive(true);
			base.Show(animate);
		}

		public void OnClose()
		{
			Hide(true);
		}

	}
}
namespace SelneRa.UI.Spinner
{

    public class UIReward : MonoBehaviour
    {

        public CGWidget _Widget;
        public UISprite _Icon;
        /// <summary>
        /// The label shows the reward's weight. The icon comes from the first currency key, or the
        /// ball icon when there are items but no currencies. A non-null but empty currency
        /// dictionary makes First throw.
        /// </summary>
        public void Initialise(WeightedRewards weightedRewards, UIRewardSelectPanel parent)
        {
            _Widget.SetText(weightedRewards.weight.ToString(), true);

            Rewards val = weightedRewards.rewards;

            if (val != null)
            {
                if (val.currencies != null)
                {
                    Currencies rewardType = val.currencies.Keys.First();

                    _Icon.spriteName = ((int)rewardType == (int)Currencies.softCurrency) ? "CashIcon" : "CoinIcon 1";
                }
                else if (val.items != null)
                {
                    _Icon.spriteName = "BallIcon_3";
                }
            }
        }

    }
}
namespace SelneRa.UI.Spinner
{
	public class UIRewardSelectPanel : MonoBehaviour
	{

		public List<UIReward> _Rewards;

		/// <summary>
		/// Fills one UIReward per possible reward by index, so _Rewards needs at least as many
		/// entries. Extra entries are not touched.
		/// </summary>
		public void Init(DailySpinner spinner)
		{
			for(int i =0;i<spinner.possibleRewards.Count;i++)
			{
				_Rewards[i].Initialise(spinner.possibleRewards[i],this);
				_Rewards[i].gameObject.SetActive(true);
			}
		}


	}
}
namespace SelneRa.UI
{


    using BRADADEX.WebService;
    using System;
    using System.Collections;
    using UnityEngine;


    public class UISpinPanel : GuiPanel
    {
        public string[] _VoiceOvers;

        public CGWidget _Title;
        public CGWidget _InfoBtn;
        public SelneRa.UI.Spinner.UIInfoPanel _InfoPanel;
        public SelneRa.UI.Spinner.Wheel _Wheel;
        public SpinnerRewardPopUp _SpinnerRewardPopUp;
        public UIButton _SpinButton;
        public Anim3D _ContainerCenter;
        private UILabel mTimer;
        private bool mResetTimer = false;
        private bool mShowTimer = false;

        public float _RewardHighlighterDuration = 0.5f;
        private Rewards mCurrentReward;

		/// <summary>
		/// Called by the controller right after the panel is instantiated and before Show. The
		/// wheel and the info panel both read the catalog's daily spinner.
		/// </summary>
		public void Initialise()
		{
		   
			DailySpinner mSpinner = GSConfiguration.mCatalog.dailySpinner;

			if (_Title != null)
			{
				_Title.SetText("Free", true);
			}

			_Wheel.Init(mSpinner);
			_InfoPanel.Set(GSConfiguration.mCatalog.dailySpinner);
		}

        /// <summary>
        /// Relies on UISpinController.pInstance already existing. ResetTimer(false) clears both
        /// flags, so they are set back to true afterwards. That way the first non-negative tick
        /// shows the countdown, and the first negative tick re-enables the spin button.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            UIEventListener.Get(_InfoBtn.gameObject).onClick += OnInfoClick;
            mTimer = _ContainerCenter.GetComponentInChildren<UILabel>();
            UISpinController.pInstance.OnUpdateTime += UpdateTime;
            ResetTimer(false);
            mResetTimer = true;
            mShowTimer = true;
        }


        private void OnInfoClick(GameObject go)
        {
            _InfoPanel.Show(true);

        }

        /// <summary>
        /// Controls are locked and the back button hidden before the wheel starts, and the wheel
        /// spins while the redeem request is still pending.
        /// </summary>
        public void OnSpinStart()
        {
            _InfoBtn.SetDisabled(true, true);
            UISpinController.pInstance.GetSpinReward();
            ResetTimer(false);
            _BackButton.gameObject.SetActive(false);
            _Wheel.OnSpinClick();
        }

        /// <summary>
        /// The success stop callback. It shows the reward stored in RewardDataRecieve and lets the
        /// countdown show again.
        /// </summary>
        private void OnSpinStop()
        {
            OnSpinWheelStop();
            _SpinnerRewardPopUp.ShowRewards(mCurrentReward);
            mShowTimer = true;
        }

        /// <summary>
        /// Non-negative ticks show the countdown or a blank label. Negative ticks call
        /// ResetTimer(true) only while armed, and that clears the arm flag. So with the flag set,
        /// tick -1 enables the spin button, and later ticks leave it alone.
        /// </summary>
        private void UpdateTime(int timeRemaining)
        {

            if (timeRemaining >= 0)
            {
                if (mShowTimer)
                {
                    mTimer.text = TimeUtilities.GetTimerString(timeRemaining);
                }
                else
                {
                    mTimer.text = string.Empty;
                }
            }
            else
            {
                if (mResetTimer)
                {
                    ResetTimer(true);
                }
            }
        }

        /// <summary>
        /// true makes spinning available: a "Spin" label, the centre animation playing "Idle", and
        /// the normal sprite with the button enabled. false blanks the label, shows the disabled
        /// sprite, disables the button and hides the countdown. Both disarm the reset.
        /// </summary>
        private void ResetTimer(bool reset)
        {
            mTimer.text = reset ? "Spin" : string.Empty;
            

            _ContainerCenter.enabled = reset;

            if (reset)
            {
                _ContainerCenter.Play("Idle");
            }

            _SpinButton.GetComponent<UISprite>().spriteName = (reset) ? _SpinButton.normalSprite : _SpinButton.disabledSprite;

            mResetTimer = false;


            _SpinButton.enabled = reset;
            if (!reset)
            {
            
                mShowTimer = false;
            }
        }

        /// <summary>
        /// On failure the stored reward is left unchanged and the wheel stops with OnSpinFailed. On
        /// success the reward is stored before the wheel is told, so OnSpinStop can show it.
        /// </summary>
        public void RewardDataRecieve(bool sucess, Rewards reward, int rewardIndex)
        {
            if (!sucess)
            {
                _Wheel.OnRewardDataRecieve(sucess, rewardIndex, OnSpinFailed);
                return;
            }
            mCurrentReward = reward;
            _Wheel.OnRewardDataRecieve(sucess, rewardIndex, OnSpinStop);
        }

        /// <summary>
        /// The failure path skips the popup, but shows the countdown again and re-arms the timer
        /// reset and back button.
        /// </summary>
        private void OnSpinFailed()
        {
            OnSpinWheelStop();
            mShowTimer = true;
            SetResetTimer();
        }

        /// <summary>
        /// Shared by the success and failure stops: plays a voice-over from _VoiceOvers and
        /// re-enables the info button.
        /// </summary>
        private void OnSpinWheelStop()
        {
            AudioController.PlayVO(_VoiceOvers, false, "VO", 1f, 1f);
            _InfoBtn.SetDisabled(false, true);
        }

        /// <summary>
        /// Arms the next negative timer tick to re-enable spinning, and brings back the back button
        /// that OnSpinStart hid.
        /// </summary>
        public void SetResetTimer()
        {
            mResetTimer = true;
            _BackButton.gameObject.SetActive(true);
        }


        public void Close()
        {

            Hide(true);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UserNotifyManager.pInstance.DisableShowiningPopup();
            // The controller's event keeps a reference to this panel, so the handler is removed
            // here. Otherwise later ticks would reach a destroyed panel.
            UISpinController.pInstance.OnUpdateTime -= UpdateTime;

        }
    }
}
namespace SelneRa.UI.Spinner
{
    public class Wheel : MonoBehaviour
    {
        public WheelSector[] _Sectors;
        public Transform _BlurrSpinner;
        public Transform _WheelBase;
        public int _NoOfRotation;
        public float _Speed;
        public AnimationCurve _Curve;
    

        public float _BlurrSpinnerSpeed;
        public float _EaseDownBlurrTime;

        public float _EaseDownPitchSpeed;


       
        /// <summary>
        /// Taken from _Sectors.Length, not from the reward count, and used as the divisor for the
        /// stop angle.
        /// </summary>
        private int mNoOfSector;
        public event Action OnWheelStop;
        
    
        private float mCurrentAngle = 0.0f;
        private float mCurrentBlurrAngle=0;
        private float mTargetAngle = 0;

        private bool mDataRecieved = false;
        
        private AudioSource mWheelAudioSource;

		/// <summary>
		/// Sectors are filled by reward index, so _Sectors needs at least as many entries as there
		/// are possible rewards.
		/// </summary>
		public void Init(DailySpinner spinner)
		{

            for (int i=0;i< spinner.possibleRewards.Count; i++)
			{
				_Sectors[i].Initialize(i,spinner.possibleRewards[i]);
			}
			mNoOfSector = _Sectors.Length;
		}


		/// <summary>
		/// Makes the blur overlay visible at full opacity and clears the reply flag before the spin
		/// coroutine starts.
		/// </summary>
		public void OnSpinClick()
        {
            _BlurrSpinner.GetComponent<UITexture>().color = Color.white;
            mDataRecieved = false;
            _BlurrSpinner.gameObject.SetActive(true);
            StartCoroutine(StartRotation());
        }



        IEnumerator StartRotation()
        {
            // Phase one turns at constant speed. It ends when a successful reply sets the flag, or
            // once the angle passes 360 degrees, whichever comes first.
            while (!mDataRecieved)
            {
                if (mCurrentAngle > 360)
                {

                    break;
                }


                mCurrentBlurrAngle += Time.deltaTime * _BlurrSpinnerSpeed;
                mCurrentAngle += Time.deltaTime * _Speed;
                _WheelBase.localEulerAngles = Vector3.forward * mCurrentAngle;
                _BlurrSpinner.localEulerAngles = Vector3.forward * mCurrentBlurrAngle;
                yield return null;
            }
            // The modulo drops the extra full turns from the target. With 8 sectors, reward 3 and
            // 2 rotations, the target 855 becomes an offset of 135.
            float offsetAngle = mTargetAngle % 360;

            // Phase two restarts from 0 and turns at constant speed until the reward's offset is
            // reached.
            mCurrentAngle = 0;
            while (mCurrentAngle <= offsetAngle)
            {
                mCurrentBlurrAngle += Time.deltaTime * _BlurrSpinnerSpeed;
                mCurrentAngle += Time.deltaTime * _Speed;
                _WheelBase.localEulerAngles = Vector3.forward * mCurrentAngle;
                _BlurrSpinner.localEulerAngles = Vector3.forward * mCurrentBlurrAngle;
                yield return null;
            }

            // Sound pitch and blur alpha ease down in their own coroutines while the last turn
            // runs.
            StartCoroutine(EaseDownWheelSFX());
            StartCoroutine(EaseDownAlphaOfBlurr());

            mCurrentAngle = 0;
            // Phase three adds one more full turn on top of the offset, with speed scaled by
            // _Curve at progress 0 to 1. The curve has to stay above zero below 1, or this loop
            // never ends.
            while (mCurrentAngle <= 360)
            {
                mCurrentAngle += Time.deltaTime * _Curve.Evaluate(mCurrentAngle / 360.0f) * _Speed;
                _WheelBase.localEulerAngles = Vector3.forward * (offsetAngle + mCurrentAngle);
                yield return null;
            }
            // Snaps to exactly the offset, which is where offset plus 360 ends up, then fires the
            // callback set by OnRewardDataRecieve.
            _WheelBase.localEulerAngles = Vector3.forward * offsetAngle;
            if (OnWheelStop != null)
            {
                OnWheelStop();
            }
        }

        IEnumerator EaseDownAlphaOfBlurr()
        {
            float time = 0;
            // Fades over _EaseDownBlurrTime seconds: a 0.5 second fade gives a factor of 2.
            // Color.Lerp clamps its parameter, so the overlay stays clear on the final frame.
            float blurrSpeed = 1 / _EaseDownBlurrTime;
            UITexture tex = _BlurrSpinner.GetComponent<UITexture>();
            while (time <= _EaseDownBlurrTime)
            {
                time += Time.deltaTime;
                tex.color = Color.Lerp(Color.white, Color.clear, time * blurrSpeed);
                yield return null;
            }

        }

        /// <summary>
        ///easedown the sfx as well 
        /// </summary>
        public IEnumerator EaseDownWheelSFX()
        {
            // Returns at once when there is no audio source. Otherwise the pitch drops linearly
            // until it is zero or below, and then playback stops.
            if (mWheelAudioSource == null) yield break;
            while (mWheelAudioSource.pitch > 0)
            {
                mWheelAudioSource.pitch -= _EaseDownPitchSpeed * Time.deltaTime;
                yield return null;
            }
            mWheelAudioSource.Stop();
        }

        public void OnRewardDataRecieve(bool sucess, int rewardIndex, Action callback)
        {

            if (!sucess)
            {
            }
            // On failure the flag stays false, so phase one keeps turning until it passes 360.
            // Assigning with = replaces any earlier stop callback, so only this one fires.
            mDataRecieved = sucess;
            mCurrentAngle = mCurrentAngle % 360;

            OnWheelStop = callback; 

            // The stop angle is the sector's start angle plus the configured full turns. For
            // example, reward 3 of 8 sectors with 2 turns gives 3 × 45 + 720 = 855.
            mTargetAngle = rewardIndex * (360f / mNoOfSector) + _NoOfRotation * 360;
        }
    }
}
namespace SelneRa.UI.Spinner
{
    using UnityEngine;
    using BRADADEX.WebService;
    using System.Linq;

    public class WheelSector : MonoBehaviour
    {
        public UILabel _Label;
        public UISprite _Icon;
    

        /// <summary>
        /// Skips sectors with no reward. Otherwise it shows the weight and picks an icon the same
        /// way UIReward does.
        /// </summary>
        public void Initialize(int sectorIndex , WeightedRewards weightedRewards)
        {
            if (weightedRewards == null)
            {
                return;
            }
            _Label.text = weightedRewards.weight.ToString();

            Rewards val = weightedRewards.rewards;

            if(val != null )
            {
                if (val.currencies != null)
                {
                    Currencies rewardType = val.currencies.Keys.First();

                    _Icon.spriteName = (rewardType == Currencies.softCurrency) ? "CashIcon" : "CoinIcon 1";
                    
    
                }
                else if (val.items != null)
                {
                    _Icon.spriteName = "BallIcon_3";
                }
            }
        }
    }

}
namespace SelneRa.UI
{


    using System;
    using System.Collections;
    using BRADADEX.WebService;
    using SelneRa.UI.Spinner;
    using UnityEngine;

    public class UISpinController : MonoBehaviour
    {
        private static UISpinController mInstance;
        private UISpinPanel mSpinner;
        private bool mLoadingUI = false;
        private int mTimeRemaining;

        public event Action<int> OnUpdateTime;
        private bool mHasNotifiedAutoPopup = false;


        public static UISpinController pInstance
        {
            get
            {
                return mInstance;
            }
        }
        // Use this for initialization
        void Start()
        {
            // A second controller removes only this component, not its GameObject, and returns
            // before registering for config loads.
            if (mInstance != null)
            {
                Destroy(this);
                return;
            }
            mInstance = this;
            GSConfiguration.AddConfigLoadedListener(OnConfigLoaded);

        }

        /// <summary>
        /// A null catalog is ignored. Otherwise the remaining time is computed before the
        /// one-second tick loop starts.
        /// </summary>
        private void OnConfigLoaded(Catalog mCatalog)
        {
            if (mCatalog == null)
            {
                return;
            }
            UpdateTimer();
            StartCoroutine(UpdateTime());
        }

        private void Show()
        {
            // The flag blocks repeated loads while a request is pending. Both the COMPLETE and
            // ERROR branches clear it.
            if (!mLoadingUI)
            {
                mLoadingUI = true;

                ResourceManager.Load("dailyspin/Panel-Spin-Free", OnDailySpinUILoaded);
            }
        }

        // loads ui for the daily rewards
        private void OnDailySpinUILoaded(ResourceEvent inEvent, string inUrl, object inObj, object inData)
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
                // While a tutorial is active, the loaded prefab is unloaded instead of shown.
                if (!TutorialManager.Instance.IsTutorialActive)
                {
                    mSpinner = Utilities.Instantiate<UISpinPanel>((GameObject)inObj, "Panel - Spinner", GuiManager.Instance._Root.transform);
                    mSpinner.Initialise();
                    mSpinner.Show(true);

                }
                else
                {
                    ResourceManager.Unload(inUrl, false, true);
                }

                mLoadingUI = false;
            }
            else if (inEvent == ResourceEvent.ERROR)
            {
                mLoadingUI = false;
                Debug.LogError("Loading DailyRewards Failed");
            }
        }
        // when player clicks on daily reward
        public void HandleOnCLickDailySpinner()
        {

            Show();
        }

        public void GetSpinReward()
        {

            DailySpinner.Redeem(OnSpinRewardCollected);
        }

        /// <summary>
        /// The timer is reset from the server's value before the result goes to the panel. mSpinner
        /// is only set once the panel has loaded.
        /// </summary>
        private void OnSpinRewardCollected(bool sucess, Rewards reward, int rewardIndex , int timeUntilNext)
        {
            UpdateTimer(timeUntilNext);
            mSpinner.RewardDataRecieve(sucess, reward, rewardIndex);
        }

        IEnumerator UpdateTime()
        {
            while (true)
            { 
                // Decrements before broadcasting, so values go negative and keep falling, and the
                // panel treats that as spin available. The auto-popup flag is set at the first
                // negative value.
                mTimeRemaining -= 1;

                if (mTimeRemaining < 0 && !mHasNotifiedAutoPopup)
                {
                    mHasNotifiedAutoPopup = true;
                }
                if (OnUpdateTime != null)
                {
                    OnUpdateTime(mTimeRemaining);
                } 
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// -1 means "not supplied", and then the time comes from the stored next-spin epoch minus
        /// the current server time. For example, a next spin 3600 seconds from now gives 3600. The
        /// cast drops fractional seconds.
        /// </summary>
        private void UpdateTimer(int timeUntilNext = -1)
        {
            mHasNotifiedAutoPopup = false;

            if (timeUntilNext == -1)
            {

                DateTime serverTime = TimeUtilities.GetEpoch2DateTime(UserData.GetDailySpinnerNext());
                mTimeRemaining  = (int)(serverTime - ServerTime.pCurrentTime).TotalSeconds;
            }
            else
            {
                mTimeRemaining = timeUntilNext;
            }
        }

        private void OnClose()
        {
        }

        private void OnRewardCollected(UISpinPanel panel)
        {
            Show();
        }
    }
}
