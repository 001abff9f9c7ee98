/*
 * Keeps one persistent monitor of whether the GameSparks backend is reachable and tells static
 * listeners when that changes. The status is first set from GameSparks availability, is rechecked
 * when the app resumes, and is polled on a fixed delay between StartMonitor and StopMonitor. Each
 * check sends a log event request: an error response sets Offline and asks GameSparks to
 * reconnect, while success sets Online. A debug flag can force the reported availability to false
 * without touching the status.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System.Collections;
using System.Net.NetworkInformation;
using UnityEngine;
using System;

namespace SelneRa
{
    public class ConnectivityMonitor : MonoBehaviour
    {
        /// <summary>
        /// This field is static so listeners can subscribe before any instance exists. It is raised
        /// only from the pStatus setter, and only when the value changes.
        /// </summary>
        private static Action<Status> OnInternetStateChange = null;
        private Status mStatus;
        private Coroutine mGSConnectivityMonitor;
        private static ConnectivityMonitor mInstance;
        private const int NETWORKTIMEOUT = 7000;
        [SerializeField]
        private float mGSConnectivityMonitorDelay = 7f;//Seconds
        public bool _ForceInternetDown;

        public enum Status
        {
            PendingVerification,
            Offline,
            Online,
        };

        /// <summary>
        /// Reports false when no instance exists or the debug flag is set, even if pStatus is still
        /// Online.
        /// </summary>
        public static bool pIsInternetAvailable
        {
            get
            {
                if (mInstance != null)
                {
                    if (mInstance._ForceInternetDown)
                    {
                        return false;
                    }

                    return pStatus == Status.Online;
                }
                
                return false;
            }
        }

        public static Status pStatus
        {
            get
            {
                if (mInstance != null)
                {
                    return mInstance.mStatus;
                }
                return Status.Offline;
            }
            // Listeners fire only on an actual change, so repeated Online results notify no one.
            private set
            {
                if (mInstance.mStatus != value)
                {
                    mInstance.mStatus = value;

                    if (OnInternetStateChange != null)
                    {
                        OnInternetStateChange(mInstance.mStatus);
                    }
                }
            }
        }

        /// <summary>
        /// To be used only for debug purpose
        /// </summary>
        /// <param name="isDown"></param>
        public static void SetInternetState(bool isDown)
        {
            if (mInstance != null)
            {
                mInstance._ForceInternetDown = isDown;
            }
        }

        /// <summary>
        /// A new listener is called at once with the current status, or with PendingVerification if
        /// no monitor exists yet, so it need not wait for the next change.
        /// </summary>
        public static void AddListener(Action<Status> callback)
        {
            if (callback != null)
            {
                OnInternetStateChange += callback;

                if (mInstance != null)
                {
                    callback(pStatus);
                }
                else
                {
                    callback(Status.PendingVerification);
                }
            }
        }

        public static void RemoveListener(Action<Status> callback)
        {
            if (callback != null)
            {
                OnInternetStateChange -= callback;
            }
        }


        /// <summary>
        /// The first instance persists across scene loads, and later copies destroy their own
        /// GameObject. Outside the editor, a debug flag saved on the component is cleared at
        /// startup.
        /// </summary>
        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
                DontDestroyOnLoad(gameObject);

                if (!(PlatformUtilities.IsEditor()))
                {
                    _ForceInternetDown = false;
                }

                // The current availability is applied before the handler is attached, so the
                // initial status is set even if no availability event follows.
                if (GS.Available)
                {
                    OnGameSparksAvailable(true);
                }

                GS.GameSparksAvailable += OnGameSparksAvailable;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void OnApplicationPause(bool paused)
        {
            if(!paused)
            {
                ForceCheckConnection();
            }
        }

        /// <summary>
        /// Make sure that we check connection online and if server does not respond to the above then fake it 
        /// </summary>
        public static void ForceCheckConnection()
        {
            // Does nothing unless GameSparks is authenticated, so the status stays unchanged while
            // logged out.
            if (GS.Authenticated)
            {
                IsNetworkAvailable((result) =>
                    {
                        if (!result)
                        {
                            pStatus = Status.Offline;
                            GS.Reconnect();
                        }
                        else if (pStatus != Status.Online)
                        {
                            pStatus = Status.Online;
                        }
                    });
            }
        }
        
        void OnGameSparksAvailable(bool isAvailable)
        {
            pStatus = isAvailable ? Status.Online : Status.Offline;
        }



        /// <summary>
        /// Waits the configured delay before each check, so the first check comes one delay after
        /// StartMonitor. The same wait object is reused on every loop.
        /// </summary>
        IEnumerator CheckGSConnection()
        {
            var wait_for = new WaitForSeconds(mGSConnectivityMonitorDelay);
            while (true)
            {
                yield return wait_for;

                ForceCheckConnection();
            }
        }

        public static void IsNetworkAvailable(Action <bool> callback)
        {
            new LogEventRequest().SetEventKey("isNetworkAvailable")
                .Send((response) =>
            {
                if (callback != null)
                {
                    // The callback receives true only when the response has no errors.
                    callback(!response.HasErrors);
                }
            }, NETWORKTIMEOUT);
        }

        public static void StartMonitor()
        {
            if (mInstance != null)
            {
                StopMonitor();
                // StopMonitor runs first so that repeated starts keep a single polling loop.
                mInstance.mGSConnectivityMonitor = mInstance.StartCoroutine(mInstance.CheckGSConnection());
            }
        }

        public static void StopMonitor()
        {
            if ((mInstance != null) && (mInstance.mGSConnectivityMonitor != null))
            {
                mInstance.StopCoroutine(mInstance.mGSConnectivityMonitor);
            }
        }
    }
}
