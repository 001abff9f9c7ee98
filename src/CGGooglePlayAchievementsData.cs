/*
 * Serialized achievement table: each category holds an ordered list of steps, and each step has an
 * achievement ID and the total needed to unlock it.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 649

public class CGGooglePlayAchievementsData : ScriptableObject
{
    [System.Serializable]
    public class CGGooglePlayAchievements
    {
        public string _Category;
        public List<CGGooglePlayAchievementsInfo> _Steps = new List<CGGooglePlayAchievementsInfo>();
    }

    [System.Serializable]
    public class CGGooglePlayAchievementsInfo
    {
        public string _Name;
        public string _AchievementId;
        /// <summary>
        /// Compared with the category's running total, not with progress counted inside this step
        /// alone.
        /// </summary>
        public int _UnlockValue;
    }

    public List<CGGooglePlayAchievements> _Achievements = new List<CGGooglePlayAchievements>();
}

#pragma warning restore 649
