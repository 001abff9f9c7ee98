// Stand-in for UnityEngine.SceneManagement (Unity engine). There are no scene files: a scene is a name and
// a handle. LoadScene (completed at the start of the next frame, as in Unity) destroys every root object
// not marked DontDestroyOnLoad, makes the new scene active and raises sceneUnloaded, activeSceneChanged
// and sceneLoaded; whoever plays the player's part builds the new scene's objects from sceneLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        private readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { SceneManager.SceneInfo i = SceneManager.Info(m_Handle); return i == null ? null : i.Name; } }
        /// <summary>
        /// A path made up from the name, not the asset path that Unity reports for the scene's
        /// file.
        /// </summary>
        public string path { get { string n = name; return n == null ? null : "Assets/Scenes/" + n + ".unity"; } }
        public int buildIndex { get { SceneManager.SceneInfo i = SceneManager.Info(m_Handle); return i == null ? -1 : i.BuildIndex; } }
        public bool isLoaded { get { SceneManager.SceneInfo i = SceneManager.Info(m_Handle); return i != null && i.Loaded; } }
        public int rootCount { get { return EngineLoop.RootObjects(m_Handle).Count; } }
        public bool IsValid() { return SceneManager.Info(m_Handle) != null; }
        public GameObject[] GetRootGameObjects() { return EngineLoop.RootObjects(m_Handle).ToArray(); }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public int Handle;
            public string Name;
            public int BuildIndex;
            public bool Loaded;
        }

        internal const int DontDestroyOnLoadHandle = -1;
        private static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        private static readonly List<string> s_BuildNames = new List<string>();
        private static int s_NextHandle;
        private static int s_Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { ResetScenes(); }

        internal static int ActiveHandle { get { return s_Active; } }

        internal static SceneInfo Info(int handle)
        {
            SceneInfo i;
            return s_Scenes.TryGetValue(handle, out i) ? i : null;
        }

        internal static void ResetScenes()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            s_Scenes.Clear();
            s_BuildNames.Clear();
            s_NextHandle = 1;
            s_Scenes[DontDestroyOnLoadHandle] = new SceneInfo { Handle = DontDestroyOnLoadHandle, Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
            s_Active = Create("", true).Handle;
        }

        /// <summary>
        /// Build indices come from the order in which names are first used here (the starting
        /// unnamed scene takes 0), not from Unity's build settings, so sceneCountInBuildSettings
        /// counts the names seen so far.
        /// </summary>
        private static int BuildIndexOf(string name)
        {
            int i = s_BuildNames.IndexOf(name);
            if (i < 0) { s_BuildNames.Add(name); i = s_BuildNames.Count - 1; }
            return i;
        }

        private static SceneInfo Create(string name, bool loaded)
        {
            SceneInfo i = new SceneInfo { Handle = s_NextHandle++, Name = name, BuildIndex = BuildIndexOf(name), Loaded = loaded };
            s_Scenes[i.Handle] = i;
            return i;
        }

        public static int sceneCount
        {
            get
            {
                int n = 0;
                foreach (SceneInfo i in s_Scenes.Values) if (i.Loaded && i.Handle != DontDestroyOnLoadHandle) n++;
                return n;
            }
        }

        public static int sceneCountInBuildSettings { get { return s_BuildNames.Count; } }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static bool SetActiveScene(Scene scene)
        {
            SceneInfo i = Info(scene.handle);
            if (i == null || !i.Loaded || i.Handle == DontDestroyOnLoadHandle) return false;
            Scene old = GetActiveScene();
            s_Active = i.Handle;
            if (old != scene && activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneInfo i in s_Scenes.Values)
                if (i.Loaded && i.Name == name) return new Scene(i.Handle);
            return new Scene(0);
        }

        public static Scene GetSceneAt(int index)
        {
            int n = 0;
            foreach (SceneInfo i in s_Scenes.Values)
            {
                if (!i.Loaded || i.Handle == DontDestroyOnLoadHandle) continue;
                if (n++ == index) return new Scene(i.Handle);
            }
            return new Scene(0);
        }

        private static string NameOf(int sceneBuildIndex)
        {
            // An index outside the known names loads a scene called Scene followed by the number,
            // while Unity logs an error and loads nothing.
            return sceneBuildIndex >= 0 && sceneBuildIndex < s_BuildNames.Count ? s_BuildNames[sceneBuildIndex] : "Scene" + sceneBuildIndex;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.AtFrameStart(() => DoLoad(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new AsyncOperation(() => DoLoad(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return new AsyncOperation(() => Unload(scene.handle));
        }

        /// <summary>
        /// Unlike in Unity, nothing stops the last loaded scene from being unloaded, and unloading
        /// the active scene leaves s_Active on its handle instead of choosing another scene.
        /// </summary>
        private static void Unload(int handle)
        {
            SceneInfo i = Info(handle);
            if (i == null || !i.Loaded || handle == DontDestroyOnLoadHandle) return;
            foreach (GameObject root in EngineLoop.RootObjects(handle))
                if (!root.m_DontDestroyOnLoad) EngineLoop.DestroyNow(root);
            i.Loaded = false;
            if (sceneUnloaded != null) sceneUnloaded(new Scene(handle));
        }

        private static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                List<int> loaded = new List<int>();
                foreach (SceneInfo i in s_Scenes.Values)
                    if (i.Loaded && i.Handle != DontDestroyOnLoadHandle) loaded.Add(i.Handle);
                foreach (int h in loaded) Unload(h);
            }
            // Any name is accepted and becomes a new scene, while Unity refuses a scene that is
            // not in the build settings.
            SceneInfo created = Create(sceneName, true);
            Scene scene = new Scene(created.Handle);
            if (mode == LoadSceneMode.Single)
            {
                s_Active = created.Handle;
                Time.MarkLevelLoad();
                if (activeSceneChanged != null) activeSceneChanged(old, scene);
            }
            if (sceneLoaded != null) sceneLoaded(scene, mode);
        }
    }
}
