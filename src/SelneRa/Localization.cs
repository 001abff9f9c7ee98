using System;
using System.Collections.Generic;

namespace SelneRa
{
    /// <summary>
    /// The game's texts by key in the current language. One table serves the whole game: this
    /// reads and sets the UI's Localization table, so both names give the same text.
    /// </summary>
    public static class Localization
    {
        static Action mOnLocalize;
        static bool mIsHooked;

        /// <summary>
        /// Called after the language changes or the table is loaded.
        /// </summary>
        public static event Action onLocalize
        {
            add
            {
                if (!mIsHooked)
                {
                    mIsHooked = true;
                    global::Localization.onLocalize += RaiseOnLocalize;
                }
                mOnLocalize += value;
            }
            remove { mOnLocalize -= value; }
        }

        public static string language
        {
            get { return global::Localization.language; }
            set { global::Localization.language = value; }
        }

        public static Dictionary<string, global::Localization.KnownLanguage> knownLanguages
        {
            get { return global::Localization.knownLanguages; }
        }

        /// <summary>
        /// The text of inKey in the current language, or the key itself when there is none.
        /// </summary>
        public static string Get(string inKey)
        {
            return global::Localization.Get(inKey);
        }

        static void RaiseOnLocalize()
        {
            if (mOnLocalize != null)
                mOnLocalize();
        }
    }
}
