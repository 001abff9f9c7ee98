/*
 * A singleton MonoBehaviour that counts whole seconds of unscaled real time for ServerTime. When
 * the app resumes from pause, it asks the server for the current epoch and shifts the counter so
 * that ServerTime.pEpochTime matches it. After each accepted shift, it notifies
 * OnServerUpdateElapsedTime listeners.
 */
using System;
using BRADADEX.WebService;
using UnityEngine;

namespace SelneRa
{
    public class ServerTimeManager : MonoBehaviour
    {     
        public Action OnServerUpdateElapsedTime;

        private static ServerTimeManager mInstance = null;
        public static ServerTimeManager pInstance{ get {return mInstance;}}
        
        private float mElapsedTime;
        public float pElapsedTime{ get{return mElapsedTime;}}

        private float mDelay;
                
        private void Awake()
        {
            mInstance = this;
        }

        public void Init()
        {
            mElapsedTime = 0;
            mDelay       = 0;
        }

        private void Update()
        {
            // Unscaled time keeps counting when Time.timeScale is 0.
            mDelay += Time.unscaledDeltaTime;
            
            if (mDelay >= 1.0f)
            {
                // Resetting to 0 discards the overshoot past one second.
                mDelay = 0;
                mElapsedTime ++;
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (pause == false)
            {
                GSConfiguration.GetServerTime(HandleGetServerTime);
            }
        }

        private void HandleGetServerTime (long time)
        {
            if (time > 0)
            {
                // If the server says 1100 and pEpochTime is 1090, the counter gains 10; times of 0
                // or less are ignored.
                mElapsedTime += (time - ServerTime.pEpochTime);
                
                if (OnServerUpdateElapsedTime != null)
                    OnServerUpdateElapsedTime();
            }
        }

    }
}
