using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SelneRa
{
    /// <summary>
    /// Loads the game's content by path and answers through a callback
    /// (event, path, loaded object, the caller's user data) one frame later, as a download would.
    /// Text comes from the game's data folder (the engine's Resources), as do data objects (JSON
    /// texts naming their class in "m_Script"); a texture is a blank placeholder (there is no art),
    /// and an object or asset bundle that is not in the data folder is a failed load (ERROR, which
    /// is also FAILED and FAIL), so each caller takes its own failure path.
    /// Also owns the level load: the level asked for is recorded, the "Transition" scene is loaded,
    /// and Transition calls ProcessLoadLevel to load the recorded level.
    /// </summary>
    public static class ResourceManager
    {
        public enum ResourceType
        {
            Object,
            Texture,
            Text,
            AssetBundle
        }

        public const string TRANSITION_LEVEL = "Transition";

        class Request
        {
            public string _URL;
            public Action<ResourceEvent, string, object, object> _Callback;
            public ResourceType _Type;
            public object _UserData;
            public bool _BaseURLPath;
            public bool _Cache;
        }

        /// <summary>
        /// Runs the queued loads on the frame after they were asked for.
        /// </summary>
        class ResourceLoader : MonoBehaviour
        {
            void Update()
            {
                ProcessRequests();
            }
        }

        static readonly Dictionary<string, object> mLoadedAssets = new Dictionary<string, object>();
        static readonly List<Request> mRequests = new List<Request>();
        static readonly List<string> mVariants = new List<string>();
        static ResourceLoader mLoader;
        static UiLoadingScreen mUiLoadingScreen;
        static string mLevelToLoad = string.Empty;

        #region Level
        /// <summary>
        /// The name of the scene that is loaded now ("Startup", "Transition", "mainscene").
        /// </summary>
        public static string pCurrentLevel
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        /// <summary>
        /// The loading screen carried from the start scene into the loaded level (or found in the
        /// scene); null once it has destroyed itself, or when there is none.
        /// </summary>
        public static UiLoadingScreen pUiLoadingScreen
        {
            get
            {
                if (mUiLoadingScreen == null)
                    mUiLoadingScreen = UnityEngine.Object.FindObjectOfType<UiLoadingScreen>();
                return mUiLoadingScreen != null ? mUiLoadingScreen : null;
            }
        }

        /// <summary>
        /// Records the level and loads the "Transition" scene, keeping the loading screen of the
        /// current scene alive across both loads.
        /// </summary>
        public static void LoadLevel(string inLevelName)
        {
            mLevelToLoad = inLevelName;

            if (mUiLoadingScreen == null)
                mUiLoadingScreen = UnityEngine.Object.FindObjectOfType<UiLoadingScreen>();
            if (mUiLoadingScreen != null)
                UnityEngine.Object.DontDestroyOnLoad(mUiLoadingScreen.transform.root.gameObject);

            SceneManager.LoadScene(TRANSITION_LEVEL);
        }

        /// <summary>
        /// Loads the level recorded by LoadLevel (called by Transition once it has waited).
        /// </summary>
        public static void ProcessLoadLevel()
        {
            if (string.IsNullOrEmpty(mLevelToLoad))
            {
                CGDebug.LogException("ResourceManager::ProcessLoadLevel : no level to load", CGDebug.Priority.High);
                return;
            }

            string level = mLevelToLoad;
            mLevelToLoad = string.Empty;
            SceneManager.LoadScene(level);
        }
        #endregion

        #region Load
        public static void Load(string URL, Action<ResourceEvent, string, object, object> onEventCallback, object inUserData)
        {
            Load(URL, onEventCallback, ResourceType.Object, inUserData);
        }

        /// <summary>
        /// Loads URL (relative to the game's data when baseURLPath) and calls back on the next
        /// frame. A cached asset is handed out again without loading.
        /// </summary>
        public static void Load(string URL, Action<ResourceEvent, string, object, object> onEventCallback,
                                ResourceType type = ResourceType.Object, object inUserData = null,
                                bool baseURLPath = true, bool cache = true)
        {
            Request request = new Request();
            request._URL = URL;
            request._Callback = onEventCallback;
            request._Type = type;
            request._UserData = inUserData;
            request._BaseURLPath = baseURLPath;
            request._Cache = cache;
            mRequests.Add(request);

            if (mLoader == null)
            {
                GameObject go = new GameObject("ResourceManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                mLoader = go.AddComponent<ResourceLoader>();
            }
        }

        /// <summary>
        /// Loads a full URL (a web address, not a path in the game's data).
        /// </summary>
        public static void LoadURL(string URL, Action<ResourceEvent, string, object, object> onEventCallback,
                                   ResourceType type, object inUserData = null, bool baseURLPath = false,
                                   bool cache = true)
        {
            Load(URL, onEventCallback, type, inUserData, baseURLPath, cache);
        }

        public static UnityEngine.Object LoadFromResources(string inPath)
        {
            return Resources.Load(inPath);
        }

        public static T LoadFromResources<T>(string inPath) where T : UnityEngine.Object
        {
            return Resources.Load<T>(inPath);
        }

        /// <summary>
        /// Reads an asset out of a bundle at once ("bundle/asset"); a texture that is not there is a
        /// blank placeholder, anything else is null.
        /// </summary>
        public static T LoadAssetFromBundle<T>(string inPath) where T : UnityEngine.Object
        {
            string key = GetAssetPath(inPath);
            object cached;
            if (mLoadedAssets.TryGetValue(key, out cached) && cached is T)
                return (T)cached;

            T asset = Resources.Load<T>(key);
            if (asset == null && typeof(Texture).IsAssignableFrom(typeof(T)))
                asset = CreatePlaceholderTexture(key) as T;
            return asset;
        }

        static void ProcessRequests()
        {
            if (mRequests.Count == 0)
                return;

            // Loads asked for by a callback wait for the next frame. A file of the game's data is read
            // before an asset bundle of the same frame is opened.
            List<Request> requests = mRequests.FindAll(r => r._Type != ResourceType.AssetBundle);
            requests.AddRange(mRequests.FindAll(r => r._Type == ResourceType.AssetBundle));
            mRequests.Clear();

            for (int i = 0; i < requests.Count; i++)
            {
                Request request = requests[i];
                object asset = null;
                try
                {
                    asset = LoadAsset(request);
                }
                catch (Exception e)
                {
                    CGDebug.LogException(e, CGDebug.Priority.High);
                }

                if (asset == null)
                    Debug.LogWarning("ResourceManager::Load : " + request._URL + " is not in the game's data");

                if (request._Callback == null)
                    continue;

                try
                {
                    if (asset != null)
                        request._Callback(ResourceEvent.COMPLETE, request._URL, asset, request._UserData);
                    else
                        request._Callback(ResourceEvent.ERROR, request._URL, null, request._UserData);
                }
                catch (Exception e)
                {
                    CGDebug.LogException(e, CGDebug.Priority.High);
                }
            }
        }

        static object LoadAsset(Request inRequest)
        {
            if (string.IsNullOrEmpty(inRequest._URL))
                return null;

            string key = GetAssetPath(inRequest._URL);
            object asset;
            // A cached data object that has been destroyed since is read again.
            if (mLoadedAssets.TryGetValue(key, out asset) && !(asset is UnityEngine.Object && (UnityEngine.Object)asset == null))
                return asset;

            bool isWebURL = !inRequest._BaseURLPath || key.Contains("://");
            switch (inRequest._Type)
            {
                case ResourceType.Text:
                    asset = isWebURL ? null : LoadText(key);
                    break;

                case ResourceType.Texture:
                    asset = isWebURL ? null : Resources.Load<Texture>(key);
                    if (asset == null)
                        asset = CreatePlaceholderTexture(key);
                    break;

                case ResourceType.AssetBundle:
                    asset = isWebURL ? null : Resources.Load(key) as AssetBundle;
                    break;

                default:
                    UnityEngine.Object obj = isWebURL ? null : LoadObject(key);
                    asset = obj != null ? obj : null;
                    break;
            }

            if (asset != null && inRequest._Cache)
                mLoadedAssets[key] = asset;
            return asset;
        }

        /// <summary>
        /// An asset of the game's data. A data object (a ScriptableObject) is kept as a JSON text
        /// whose "m_Script" names its class, as Unity's asset files do, and is read as that class;
        /// any other text is a TextAsset.
        /// </summary>
        static UnityEngine.Object LoadObject(string inPath)
        {
            UnityEngine.Object obj = Resources.Load(inPath);
            TextAsset text = obj as TextAsset;
            if (text != null)
            {
                Type scriptType = GetScriptType(text.text);
                if (scriptType != null)
                    obj = Resources.Load(inPath, scriptType);
            }
            return obj;
        }

        static Type GetScriptType(string inJson)
        {
            if (string.IsNullOrEmpty(inJson) || !inJson.TrimStart().StartsWith("{", StringComparison.Ordinal))
                return null;

            string className;
            try
            {
                Dictionary<string, object> fields = inJson.FromJson<Dictionary<string, object>>();
                object value;
                className = fields != null && fields.TryGetValue("m_Script", out value) ? value as string : null;
            }
            catch (Exception)
            {
                return null;
            }
            if (string.IsNullOrEmpty(className))
                return null;

            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className, false);
                if (type != null && typeof(ScriptableObject).IsAssignableFrom(type))
                    return type;
            }
            CGDebug.LogException("ResourceManager : no data class named " + className);
            return null;
        }

        static string LoadText(string inPath)
        {
            string extension = Path.GetExtension(inPath);
            string resourcePath = string.IsNullOrEmpty(extension) ? inPath : inPath.Substring(0, inPath.Length - extension.Length);
            TextAsset textAsset = Resources.Load<TextAsset>(resourcePath);
            return textAsset != null ? textAsset.text : null;
        }

        static Texture CreatePlaceholderTexture(string inPath)
        {
            Texture2D texture = new Texture2D(2, 2);
            texture.name = Path.GetFileNameWithoutExtension(inPath);
            return texture;
        }

        /// <summary>
        /// The path inside the game's data: bundle names lose their ".unity3d" file extension
        /// ("lastweekwinners.unity3d/Panel" is "lastweekwinners/Panel").
        /// </summary>
        static string GetAssetPath(string inURL)
        {
            if (string.IsNullOrEmpty(inURL) || inURL.Contains("://"))
                return inURL;
            return inURL.Replace(".unity3d", string.Empty);
        }
        #endregion

        #region Unload
        public static bool IsAssetLoaded(string URL)
        {
            if (string.IsNullOrEmpty(URL))
                return false;

            string key = GetAssetPath(URL);
            foreach (string loaded in mLoadedAssets.Keys)
            {
                if (loaded == key || loaded.StartsWith(key + "/", StringComparison.Ordinal))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Drops a loaded asset, or every asset of a bundle when URL names the bundle, so the next
        /// Load reads it again. Only the cache holds them: objects already handed out stay alive.
        /// </summary>
        public static void Unload(string URL, bool inUnloadAllLoadedObjects = false, bool inRemoveFromCache = true)
        {
            if (string.IsNullOrEmpty(URL) || !inRemoveFromCache)
                return;

            string key = GetAssetPath(URL);
            List<string> keys = new List<string>(mLoadedAssets.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i] == key || keys[i].StartsWith(key + "/", StringComparison.Ordinal))
                    mLoadedAssets.Remove(keys[i]);
            }
        }

        /// <summary>
        /// Lets go of a bundle once its assets have been taken out of it.
        /// </summary>
        public static void ReleaseBundleData(string URL)
        {
            if (string.IsNullOrEmpty(URL))
                return;

            object asset;
            string key = GetAssetPath(URL);
            if (mLoadedAssets.TryGetValue(key, out asset) && asset is AssetBundle)
                mLoadedAssets.Remove(key);
        }

        public static void UnloadUnusedAssets()
        {
            Resources.UnloadUnusedAssets();
        }
        #endregion

        #region Bundles
        /// <summary>
        /// Adds an asset bundle variant ("hd", "sd") to prefer when a bundle comes in several.
        /// </summary>
        public static void AddVariant(string inVariant)
        {
            if (!string.IsNullOrEmpty(inVariant) && !mVariants.Contains(inVariant))
                mVariants.Add(inVariant);
        }

        /// <summary>
        /// Bundle id to hash of the bundles shipped with the game. No bundle ships here (the
        /// content is in the data folder), so the list is empty.
        /// </summary>
        public static Dictionary<string, string> GetDefaultVersionList()
        {
            return new Dictionary<string, string>();
        }
        #endregion
    }
}
