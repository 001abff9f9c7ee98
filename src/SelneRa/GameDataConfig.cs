/*
 * Reads text values from GSConfiguration.mCatalog.common and converts them, falling back to the
 * caller's default when the key is missing, its entry is null or its text does not parse. The
 * subscription to GSConfiguration is made on the first handler added to OnConfigVariablesUpdated
 * and is never removed. From then on, listeners hear every full load and every update of the
 * common data set, but nothing about loads that happened before that first subscription.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BRADADEX.WebService;

namespace SelneRa
{
    /// <summary>
    /// Typed reads of the server configuration's "common" data (GSConfiguration's catalog), each
    /// with the value to use when the key is missing or unreadable. OnConfigVariablesUpdated is
    /// raised each time the configuration (or its common data) arrives.
    /// </summary>
    public static class GameDataConfig
    {
        static Action mOnConfigVariablesUpdated;
        static bool mIsListening;

        public static event Action OnConfigVariablesUpdated
        {
            add
            {
                Listen();
                mOnConfigVariablesUpdated += value;
            }
            // Removing the last handler leaves the GSConfiguration listeners in place; they then
            // call nothing.
            remove { mOnConfigVariablesUpdated -= value; }
        }

        static void Listen()
        {
            if (mIsListening)
                return;
            mIsListening = true;
            GSConfiguration.AddConfigLoadedListener(OnConfigLoaded);
            GSConfiguration.AddConfigUpdatedListener(OnConfigUpdated);
        }

        static void OnConfigLoaded(Catalog inCatalog)
        {
            RaiseUpdated();
        }

        static void OnConfigUpdated(Catalog inCatalog, GSConfiguration.DataSet inDataSet)
        {
            // Updates to data sets other than common are ignored.
            if (inDataSet == GSConfiguration.DataSet.common)
                RaiseUpdated();
        }

        static void RaiseUpdated()
        {
            if (mOnConfigVariablesUpdated != null)
                mOnConfigVariablesUpdated();
        }

        /// <summary>
        /// The text of the key in the common data, or null.
        /// </summary>
        static string GetValue(string inKey)
        {
            // Until a catalog with common data exists, every getter returns its default.
            if (GSConfiguration.mCatalog == null || GSConfiguration.mCatalog.common == null || inKey == null)
                return null;
            if (!GSConfiguration.mCatalog.common.ContainsKey(inKey))
                return null;
            var entry = GSConfiguration.mCatalog.common[inKey];
            return entry != null ? entry.attribute : null;
        }

        public static string GetString(string inKey, string inDefault)
        {
            string value = GetValue(inKey);
            return value != null ? value : inDefault;
        }

        public static int GetInt(string inKey, int inDefault)
        {
            int result;
            string value = GetValue(inKey);
            // Values are trimmed and parsed with the invariant culture: " 12 " gives 12, while
            // "1,000" or "12.5" give the default.
            if (value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return inDefault;
        }

        public static float GetFloat(string inKey, float inDefault)
        {
            float result;
            string value = GetValue(inKey);
            // Parsing uses the invariant culture, so "2.5" parses with a dot on any device locale;
            // "2,5" gives the default.
            if (value != null && float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return inDefault;
        }

        /// <summary>
        /// "true"/"false" in any case, or a number (0 is false).
        /// </summary>
        public static bool GetBool(string inKey, bool inDefault)
        {
            string value = GetValue(inKey);
            if (value == null)
                return inDefault;

            bool result;
            // bool.TryParse takes "true" or "false" in any case, after which any integer is read:
            // "1" or "-3" give true, and "yes" gives the default.
            if (bool.TryParse(value.Trim(), out result))
                return result;
            int number;
            if (int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return number != 0;
            return inDefault;
        }

        /// <summary>
        /// A JSON array ("[12,4,6]") or a comma-separated list ("12,4,6").
        /// </summary>
        public static string[] GetStringArray(string inKey, string[] inDefault)
        {
            string value = GetValue(inKey);
            if (value == null)
                return inDefault;

            value = value.Trim();
            if (value.StartsWith("[", StringComparison.Ordinal))
            {
                try
                {
                    // Any exception, or a null list, gives the default.
                    List<string> list = value.FromJson<List<string>>();
                    return list != null ? list.ToArray() : inDefault;
                }
                catch (Exception)
                {
                    return inDefault;
                }
            }

            // Plain text is split on every comma, so "12, 4,,6" gives "12", "4", "", "6". An empty
            // value gives one empty string, not the default.
            string[] parts = value.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = parts[i].Trim();
            return parts;
        }

        public static int[] GetIntArray(string inKey, int[] inDefault)
        {
            // A null default lets a missing key be told apart from one that is present. If any
            // part fails, for example "12,x" or an empty value, the whole default is returned,
            // never a partial array.
            string[] parts = GetStringArray(inKey, null);
            if (parts == null)
                return inDefault;

            int[] values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
                    return inDefault;
            }
            return values;
        }
    }
}
