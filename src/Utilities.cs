using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Helpers used all over the game: object creation under a parent, number and id formatting,
/// shuffles, bool prefs, XML data and the player's ids and language.
/// </summary>
public static class Utilities
{
    const string DEVICE_ID_KEY = "DeviceUniqueID";
    const string KEY_CHARACTERS = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    const int SHORT_KEY_LENGTH = 6;

    #region Objects
    /// <summary>
    /// Clones a template (a GameObject, or a component's GameObject) under inParent, names the
    /// clone inName and returns its component T.
    /// </summary>
    public static T Instantiate<T>(object inTemplate, string inName, Transform inParent) where T : Component
    {
        GameObject template = inTemplate as GameObject;
        if (template == null && inTemplate is Component)
            template = ((Component)inTemplate).gameObject;
        if (template == null)
            return null;

        GameObject go = AddChild(inParent, template);
        go.name = inName;
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Clones inPrefab as a child of inParent at the parent's origin, on the parent's layer.
    /// </summary>
    public static GameObject AddChild(Transform inParent, GameObject inPrefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(inPrefab) as GameObject;
        if (go != null && inParent != null)
        {
            Transform t = go.transform;
            t.parent = inParent;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = inParent.gameObject.layer;
        }
        return go;
    }

    /// <summary>
    /// The first transform named inName under inRoot (depth first), or null.
    /// </summary>
    public static Transform FindChildTransform(GameObject inRoot, string inName)
    {
        if (inRoot == null)
            return null;
        return FindChild(inRoot.transform, inName);
    }

    static Transform FindChild(Transform inParent, string inName)
    {
        for (int i = 0; i < inParent.childCount; i++)
        {
            Transform child = inParent.GetChild(i);
            if (child.name == inName)
                return child;
            Transform found = FindChild(child, inName);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// The direct children of inParent; the inactive ones only when inIncludeInactive.
    /// </summary>
    public static List<Transform> GetChildList(Transform inParent, bool inIncludeInactive)
    {
        List<Transform> children = new List<Transform>();
        if (inParent == null)
            return children;

        for (int i = 0; i < inParent.childCount; i++)
        {
            Transform child = inParent.GetChild(i);
            if (inIncludeInactive || child.gameObject.activeSelf)
                children.Add(child);
        }
        return children;
    }
    #endregion

    #region Formatting and shuffles
    /// <summary>
    /// 1234567 is "1,234,567".
    /// </summary>
    public static string GetNumInUSFormat(int inNumber)
    {
        return inNumber.ToString("N0", CultureInfo.InvariantCulture);
    }

    public static void ShuffleList<T>(List<T> inList)
    {
        if (inList == null)
            return;
        for (int i = inList.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = inList[i];
            inList[i] = inList[j];
            inList[j] = temp;
        }
    }

    public static void ShuffleArray<T>(T[] inArray)
    {
        if (inArray == null)
            return;
        for (int i = inArray.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = inArray[i];
            inArray[i] = inArray[j];
            inArray[j] = temp;
        }
    }
    #endregion

    #region Prefs and data
    public static bool GetPrefBool(string inKey, bool inDefault)
    {
        return PlayerPrefs.GetInt(inKey, inDefault ? 1 : 0) != 0;
    }

    public static void SetPrefBool(string inKey, bool inValue)
    {
        PlayerPrefs.SetInt(inKey, inValue ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads inXml (the text of the data file inName) into a T. A text that is not a T throws
    /// when inThrowOnError (the callers fall back on it), and gives default(T) otherwise.
    /// </summary>
    public static T DeserializeFromXml<T>(string inXml, string inName, bool inThrowOnError)
    {
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(inXml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Utilities::DeserializeFromXml : could not read " + inName + " : " + e.Message);
            if (inThrowOnError)
                throw;
            return default(T);
        }
    }

    /// <summary>
    /// The index of a quality level by name in the project's quality settings, -1 when unknown.
    /// </summary>
    public static int GetQualityIndexByName(string inName)
    {
        return Array.IndexOf(QualitySettings.names, inName);
    }

    /// <summary>
    /// A one-way, fixed-length form of inText (SHA-256, hex), used as a settings key that does not
    /// show the text it stands for.
    /// </summary>
    public static string EncryptAndEncode(string inText)
    {
        using (SHA256 sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(inText ?? string.Empty));
            StringBuilder hex = new StringBuilder(hash.Length * 2);
            for (int i = 0; i < hash.Length; i++)
                hex.Append(hash[i].ToString("x2"));
            return hex.ToString();
        }
    }
    #endregion

    #region Ids
    /// <summary>
    /// The logged-in player's id (empty before login).
    /// </summary>
    public static string GetUUID()
    {
        return UserData.pPlayer != null && UserData.pPlayer.playerId != null ? UserData.pPlayer.playerId : string.Empty;
    }

    public static bool IsLocalPlayerID(string inID)
    {
        return !string.IsNullOrEmpty(inID) && inID == GetUUID();
    }

    /// <summary>
    /// A guest has no Facebook id: Facebook ids are all digits.
    /// </summary>
    public static bool IsGuestUser(string inUserID)
    {
        if (string.IsNullOrEmpty(inUserID))
            return true;
        for (int i = 0; i < inUserID.Length; i++)
        {
            if (!char.IsDigit(inUserID[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// This device's id: made once and kept in the player prefs.
    /// </summary>
    public static string GetUniqueID()
    {
        string id = PlayerPrefs.GetString(DEVICE_ID_KEY, string.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(DEVICE_ID_KEY, id);
            PlayerPrefs.Save();
        }
        return id;
    }

    /// <summary>
    /// A random key: a short code (6 letters and digits, like a buddy code), or a full 32-digit
    /// one when inFullLength.
    /// </summary>
    public static string GetUniqueKey(bool inFullLength)
    {
        int length = inFullLength ? 32 : SHORT_KEY_LENGTH;
        StringBuilder key = new StringBuilder(length);
        for (int i = 0; i < length; i++)
            key.Append(KEY_CHARACTERS[UnityEngine.Random.Range(0, KEY_CHARACTERS.Length)]);
        return key.ToString();
    }

    /// <summary>
    /// "Guest-" and a unique key, as guests are named by their buddy code.
    /// </summary>
    public static string GetGuestName(bool inFullLength)
    {
        return "Guest-" + GetUniqueKey(inFullLength);
    }
    #endregion

    #region Language
    /// <summary>
    /// The two-letter code of the device's language ("en").
    /// </summary>
    public static string GetDeviceLanguageCode()
    {
        string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        // "iv" is the invariant culture of a machine that names no language.
        return code == "iv" ? "en" : code;
    }

    /// <summary>
    /// The two-letter code of a language given by its English name ("French" is "fr"); the name
    /// itself when no language has that name.
    /// </summary>
    public static string GetLanguageCodeFor(string inLanguage)
    {
        if (string.IsNullOrEmpty(inLanguage))
            return inLanguage;

        foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
        {
            if (string.Equals(culture.EnglishName, inLanguage, StringComparison.OrdinalIgnoreCase)
                || string.Equals(culture.NativeName, inLanguage, StringComparison.OrdinalIgnoreCase))
                return culture.TwoLetterISOLanguageName;
        }
        return inLanguage;
    }
    #endregion
}
