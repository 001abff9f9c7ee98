using System;
using UnityEngine;

namespace SelneRa
{
    /// <summary>
    /// The game's log helpers: logging by area (Mask) that can be switched on and off, exceptions
    /// with a priority, and asserts that log instead of stopping the game.
    /// </summary>
    public static class CGDebug
    {
        /// <summary>
        /// Log areas. None is never logged.
        /// </summary>
        [Flags]
        public enum Mask
        {
            None = 0,
            Gameplay = 1 << 0,
            VFX = 1 << 1,
            WebService = 1 << 2,
            Friends = 1 << 3,
            Purchases = 1 << 4,
        }

        public enum Priority
        {
            Normal,
            High
        }

        /// <summary>
        /// The areas that are logged: all of them in this build.
        /// </summary>
        static readonly Mask mEnabledMask = Mask.Gameplay | Mask.VFX | Mask.WebService | Mask.Friends | Mask.Purchases;

        public static bool CanLog(Mask inMask)
        {
            return (mEnabledMask & inMask) != Mask.None;
        }

        public static void LogException(Exception inException, Priority inPriority = Priority.Normal)
        {
            if (inException != null)
                Debug.LogError("[" + inPriority + "] " + inException);
        }

        public static void LogException(string inMessage, Priority inPriority = Priority.Normal)
        {
            Debug.LogError("[" + inPriority + "] " + inMessage);
        }

        public static void LogError(string inMessage)
        {
            Debug.LogError(inMessage);
        }

        public static void LogWarningFormat(Mask inMask, string inFormat, params object[] inArgs)
        {
            if (CanLog(inMask))
                Debug.LogWarning(string.Format(inFormat, inArgs));
        }

        /// <summary>
        /// Logs an error when the condition is false; the game goes on.
        /// </summary>
        public static void Assert(bool inCondition, string inMessage = null)
        {
            if (!inCondition)
                Debug.LogError("Assertion failed" + (string.IsNullOrEmpty(inMessage) ? string.Empty : ": " + inMessage));
        }
    }
}
