using System;

namespace TalmeVia.GamePlay.BotLogic.KickData
{
    /// <summary>
    /// Holds serialized data for bot shot
    /// </summary>
    [Serializable]
    public class BotKickData
    {
        /// <summary>
        /// Holds data for single shot
        /// </summary>
        [Serializable]
        public class ShotData
        {
            public UnityEngine.Vector3 _IdleShotPosition = UnityEngine.Vector3.zero;
            [UnityEngine.SerializeField]
            private UnityEngine.Vector3 mCurlData = UnityEngine.Vector3.zero;
            public UnityEngine.Vector3 pCurlData
            {
                get
                {
                    // Clamps curl x to the range -1.8..1.8 keeping its sign, e.g. -2.5 becomes
                    // -1.8; the clamp also writes back into the stored field.
                    mCurlData.x = UnityEngine.Mathf.Min(UnityEngine.Mathf.Abs(mCurlData.x), 1.8f) * UnityEngine.Mathf.Sign(mCurlData.x);
                    return mCurlData;
                }
            }
        }

        /// <summary>
        /// Contains all the shot which are successfull
        /// </summary>
        public ShotData[] _SuccessfullShotsData;

        /// <summary>
        /// Contains all the shot which are failed shot
        /// </summary>
        public ShotData[] _FailureShotsData;
    }
}
