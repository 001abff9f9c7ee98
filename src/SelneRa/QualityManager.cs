/*
 * Chooses and adjusts the Unity quality level at runtime from a JSON config. Start registers the
 * single instance and hooks the game state machine. Init then loads quality_setting.json, and its
 * callback picks an initial tier by device model or system memory and selects the hd or sd
 * resource variant. Each frame, Update measures the frame rate as a median of recent samples and,
 * while AutoUpdate and _CanChangeQuality allow, periodically picks a platform quality level from
 * that rate. A drop in quality turns AutoUpdate off until a menu is reached or a scenario starts,
 * and listeners hear of each change.
 */
using System;
using SelneRa;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Profiling;
using Object = System.Object;

namespace SelneRa
{
    public class QualityManager : MonoBehaviour
    {
        /// <summary>
        /// Values line up with quality level indices, so a lower value means lower quality, and
        /// casting GetQualityLevel gives the type.
        /// </summary>
        public enum QualityType
        {
            Fastest = 0,
            Fast = 1,
            Simple = 2,
            Good = 3,
            Beautiful = 4,
            Fantastic = 5
        };

        /// <summary>
        /// Global switch checked in Update. When it is false, FPS-based changes stop, but
        /// frame-rate sampling goes on.
        /// </summary>
        public static bool _CanChangeQuality = true;

        private BullyFSM mFSM;
        private float TimeAtLastFrameRateSample;
        /// <summary>
        /// Holds the latest median frame rate. It stays 100 until the first sample.
        /// </summary>
        private float mFrameRate = 100.0f;
        private int mFrames;
        /// <summary>
        /// Countdown in seconds to the next FPS-based quality check.
        /// </summary>
        private float mUpgradeTime;
        /// <summary>
        /// Recomputed only when the quality type changes, so it stays true after a drop until a
        /// later rise.
        /// </summary>
        private bool mDegraded;

        private static QualityType mCurrentQualityType = QualityType.Simple;

        #region accumulated fps
        /// <summary>
        /// Ring buffer of the last 15 frame-rate samples. Its sorted copy yields the median.
        /// </summary>
        private float[] AccumulatedFPS;
        private float[] SortedAccumulatedFPS;
        private int NextAccumulatedIndex;
        #endregion

        private CGQualityConfigs mQualityConfig;
        private QualityConfig mCurrentQualityConfig;

        static Action<QualityType> OnQualityChange;

        private static QualityType pCurrentQualityType
        {
            set
            {
                if (mCurrentQualityType != value)
                {
                    // A lower enum value means lower quality, so a move from Good to Simple counts
                    // as degraded and disables AutoUpdate.
                    mInstance.mDegraded = value < mCurrentQualityType;
                    if (mInstance.mDegraded && mInstance.mQualityConfig != null)
                    {
                        mInstance.Log("QualitySettings degraded, turning off AutoUpdate");
                        mInstance.mQualityConfig.AutoUpdate = false;
                    }

                    mCurrentQualityType = value;

                    if (OnQualityChange != null)
                        OnQualityChange(mCurrentQualityType);
                }
            }
        }

        public static void AddListener(Action<QualityType> listener)
        {
            if (listener != null)
            {
                OnQualityChange += listener;
                // New listeners are called at once with the current type, so they need not wait
                // for a change.
                listener(mCurrentQualityType);
            }
        }

        public static void RemoveListener(Action<QualityType> listener)
        {
            if (listener != null)
                OnQualityChange -= listener;
        }

        public static float pFrameRate
        {
            get
            {
                // Returns 33.33 when no instance exists yet.
                return mInstance == null ? 33.33f : mInstance.mFrameRate;
            }
        }

        private static QualityManager mInstance;

        public static void Init()
        {
            // Does nothing unless Start has already set mInstance, so Init must run after this
            // component starts.
            if(mInstance != null)
                ResourceManager.Load("quality_setting.json", mInstance.OnConfigLoaded, ResourceManager.ResourceType.Text);
        }

        void Start()
        {
            // Must come before the pCurrentQualityType assignment, because that setter
            // dereferences mInstance.
            mInstance = this;
            pCurrentQualityType = (QualityType)QualitySettings.GetQualityLevel();
            TimeAtLastFrameRateSample = Time.realtimeSinceStartup;
            mFrames = 0;
            DontDestroyOnLoad(this.gameObject);

            BullyFSM.AddOnCreateListener(OnFSMCreated);
        }

        private void OnFSMCreated(BullyFSM fsm)
        {
            // Unsubscribes on the first creation, so only the first state machine is tracked.
            BullyFSM.RemoveOnCreateListener(OnFSMCreated);
            if (fsm != null)
            {
                mFSM = fsm;
                fsm.OnStateChange += OnStateChange;
            }
        }

        void OnScenarioReady(string scenarioName, bool isBonusShot)
        {
            // One-shot handler: it restores AutoUpdate if quality had dropped, then removes
            // itself.
            if (mDegraded)
                mQualityConfig.AutoUpdate = true;

            ScenarioLogic.OnScenarioStart -= OnScenarioReady;
        }

        void OnStateChange()
        {
            if (mQualityConfig == null || mFSM == null)
                return;

            // After a drop, AutoUpdate comes back directly in the menu states. In the play states
            // it waits for the scenario start event.
            if (mDegraded && (mFSM.current.name == "MainMenu" || mFSM.current.name == "Career Map"))
            {
                Log("QualitySettings were degraded & AutoUpdate was off, we are in " + mFSM.current.name + ", enabling AutoUpdate again");
                mQualityConfig.AutoUpdate = true;
            }
            else if (mFSM.current.name == "Single Player" || mFSM.current.name == "OneVsOne" ||
                mFSM.current.name == "KOTournament" || mFSM.current.name == "ChallengeFriends")
            {
                ScenarioLogic.OnScenarioStart += OnScenarioReady;
            }
        }

        void OnConfigLoaded(ResourceEvent inEvent, string inURL, Object inObject, Object inUserData)
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
                if (inObject != null)
                {
                    mQualityConfig = (inObject as string).FromJson<CGQualityConfigs>();
                    SetQualityByFPSAccordingToPlatform();
                    // Reads the level back, because the tier selection above may have changed it.
                    var loadedQualityType = (QualityType)QualitySettings.GetQualityLevel();
                    if (loadedQualityType != mCurrentQualityType)
                    {
                        // Assigns the backing field directly, so the degrade check in
                        // pCurrentQualityType does not apply to this initial level.
                        mCurrentQualityType = loadedQualityType;
                        if (OnQualityChange != null)
                            OnQualityChange(mCurrentQualityType);
                    }
                    SetVariant();
                    // The first FPS-based check waits UpgradeTime seconds. Later checks use
                    // DegradeTime.
                    mUpgradeTime = mQualityConfig.UpgradeTime;
                }
                else
                {
                    Debug.LogError("quality setting are empty");
                }
            }
        }

        private void SetVariant()
        {
            if(mQualityConfig != null && mCurrentQualityConfig != null)
            {
                // Only the tag high selects the hd variant. Every other tag, including the Mid
                // fallback, selects sd.
                if (Utilities.Equals(mCurrentQualityConfig.Tag, "high"))
                    ResourceManager.AddVariant("hd");
                else
                    ResourceManager.AddVariant("sd");
            }
        }

        private QualityConfig GetQualityConfig(string tag)
        {
            foreach (var config in mQualityConfig.QualityConfigs)
            {
                // Case-sensitive match. Returns null and logs an error when no tag matches.
                if (tag == config.Tag)
                {
                    return config;
                }
            }

            Debug.LogError("QualityConfig with tag " + tag + " not found.");
            return null;
        }

        private void SetQualityByFPSAccordingToPlatform()
        {
            if (mQualityConfig == null)
            {
                LogWarning("QualityConfig not found. Will use defaults.");
                return;
            }

            // Sorts tiers by MinSystemMemory in descending order, so the memory loop below takes
            // the largest threshold the device meets. With thresholds 3000, 2000 and 1000 and 2500
            // reported, the 2000 tier wins.
            System.Array.Sort(mQualityConfig.QualityConfigs, 
                    (res1, res2) => { return res1.MinSystemMemory.CompareTo(res2.MinSystemMemory) * -1; });

            var deviceModel = PlatformUtilities.GetDeviceModel();
            // A device-model match wins over memory, but only if its QualitySetting names an
            // existing quality level. Otherwise the search continues.
            foreach (var config in mQualityConfig.QualityConfigs)
            {
                if (config.DeviceModel != null)
                {
                    for (int i = 0; i < config.DeviceModel.Length; i++)
                    {
                        if (config.DeviceModel[i].Equals(deviceModel, System.StringComparison.OrdinalIgnoreCase))
                        {
                            // Recorded even if the name lookup fails, which affects the later Mid
                            // fallback and the variant choice.
                            mCurrentQualityConfig = config;
                            int qualityIndex = Utilities.GetQualityIndexByName(config.QualitySetting);
                            if (qualityIndex >= 0 && qualityIndex < QualitySettings.names.Length)
                            {
                                QualitySettings.SetQualityLevel(qualityIndex, config.ApplyExpensiveChanges);
                                Log(string.Format("Based on Device Model using Quality config : {0} QualitySetting Index {1} QualitySetting Name {2}", config.Tag, qualityIndex, QualitySettings.names[qualityIndex]));
                                return;
                            }
                        }
                    }
                }
            }

            LogWarning(string.Format("Quality config not found for the device model {0}, trying to use memory", deviceModel));

            var sysMem = MobileUtilities.GetSystemMemory();
            Log("System Memory : " + sysMem);

            foreach (var config in mQualityConfig.QualityConfigs)
            {
                if(sysMem >= config.MinSystemMemory)
                {
                    mCurrentQualityConfig = config;
                    int qualityIndex = Utilities.GetQualityIndexByName(config.QualitySetting);
                    if (qualityIndex >= 0 && qualityIndex < QualitySettings.names.Length)
                    {
                        QualitySettings.SetQualityLevel(qualityIndex, config.ApplyExpensiveChanges);
                        Log(string.Format("Based on memory using Quality config : {0} QualitySetting Index {1} QualitySetting Name {2}", config.Tag, qualityIndex, QualitySettings.names[qualityIndex]));
                        return;
                    }
                }
            }

            // Reached when no tier both matched and resolved to a level. Mid then serves only the
            // variant choice, and the quality level is left as it was.
            if (mCurrentQualityConfig == null)
                mCurrentQualityConfig = GetQualityConfig("Mid");

            LogWarning("QualityConfig not found. Will use defaults.");
            return;
        }

        private void Log(string msg)
        {
        }

        private void LogWarning(string msg)
        {
        }


        private void SetQualityByFPS()
        {
            // Nothing changes when the config has no platform section or the current platform has
            // no entry.
            if (mQualityConfig.GraphicsQualitySettings == null)
                return;

            //platform
            GraphicsQualitySetting graphicsQualitySetting = System.Array.Find(mQualityConfig.GraphicsQualitySettings, e => e.Platform == PlatformUtilities.GetCurrentPlatform());
            if (graphicsQualitySetting != null)
            {
                GraphicsQualitySetting.QualitySetting[] settings = graphicsQualitySetting.Settings;
                if (settings != null)
                    SetQualityByFPSAccordingToPlatform(settings);
            }
        }

        private void SetQualityByFPSAccordingToPlatform(GraphicsQualitySetting.QualitySetting[] settings)
        {
            //settings is sorted in ascending order based on FPS, iterate down to set the quality
            for (int i = settings.Length - 1; i >= 0; i--)
            {
                var setting = settings[i];
                // With MinFPS values 0, 30 and 50 and a median of 40, the loop skips 50 and
                // applies the 30 entry. Entries whose names do not resolve are passed over.
                if (setting.MinFPS <= mFrameRate)
                {
                    int qualityIndex = Utilities.GetQualityIndexByName(setting.Setting);
                    if (qualityIndex >= 0 && qualityIndex < QualitySettings.names.Length)
                    {
                        //set quality
                        QualitySettings.SetQualityLevel(qualityIndex, false);
                        Log("Set Quality setting to : " + QualitySettings.GetQualityLevel());
                        break;
                    }
                }
            }
        }

        void Update()
        {
            // Pressing Q sets the Beautiful quality level directly, bypassing the config.
            if (Input.GetKeyDown(KeyCode.Q))
            {
                QualitySettings.SetQualityLevel((int)QualityType.Beautiful);
            }

            if (mQualityConfig == null)
            {
                return;
            }

            mFrames++;
            // Every UpdateInterval frames, the rate is the frame count over elapsed real time. For
            // example, 30 frames in 0.5 s gives 60.
            if (mFrames >= mQualityConfig.UpdateInterval)
            {
                var timeNow = Time.realtimeSinceStartup;
                var timeDelta = timeNow - TimeAtLastFrameRateSample;
                TimeAtLastFrameRateSample = timeNow;
                mFrameRate = mFrames / timeDelta;
                mFrames = 0;

                // The first sample fills all 15 slots, so the median starts at that value rather
                // than being pulled down by zeros.
                if (AccumulatedFPS == null)
				{
					AccumulatedFPS = new float[15];
					SortedAccumulatedFPS = new float[15];
					for (int i = 0; i < AccumulatedFPS.Length; i++)
					{
						AccumulatedFPS[i] = mFrameRate;
					}
				}
				AccumulatedFPS[NextAccumulatedIndex] = mFrameRate;
				NextAccumulatedIndex = (NextAccumulatedIndex + 1) % AccumulatedFPS.Length;
				System.Array.Copy(AccumulatedFPS, SortedAccumulatedFPS, AccumulatedFPS.Length);
				System.Array.Sort(SortedAccumulatedFPS, (float a, float b) =>
				{
					return a.CompareTo(b);
				});

				// Index 7 of the 15 sorted values is the median, which ignores short spikes in
				// either direction.
				mFrameRate = SortedAccumulatedFPS [SortedAccumulatedFPS.Length / 2];
            }

            if (mQualityConfig.AutoUpdate && _CanChangeQuality)
            {
                mUpgradeTime -= Time.deltaTime;
                if (mUpgradeTime <= 0)
                {
                    // The timer is reset to DegradeTime before the check. The new level is then
                    // read back so that listeners and the degrade check see it.
                    mUpgradeTime = mQualityConfig.DegradeTime;

                    SetQualityByFPS();
                    pCurrentQualityType = (QualityType)QualitySettings.GetQualityLevel();
                }
            }
        }
    }
}
