// Stand-ins for the smaller Unity engine services the game calls: AssetBundle (a bundle is a folder of
// the game's data: Resources.Load of a folder's path gives one holding its data objects), Social (never signed in), WWW (no network: it ends at once with an error),
// ScreenCapture (prints), and the immediate-mode GUI used by debug panels (draws nothing, returns the
// values it was given: no button is ever pressed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> m_Assets = new List<Object>();

        internal void Add(Object asset) { if (asset != null) m_Assets.Add(asset); }

        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (Object o in m_Assets)
                if (o is T && o.name == name) return (T)o;
            return null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in m_Assets)
                if (o is T) list.Add((T)o);
            return list.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects) { m_Assets.Clear(); }
    }

    public static class Social
    {
        public static SocialPlatforms.ILocalUser localUser { get { return SocialPlatforms.LocalUser.Instance; } }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;

        public WWW(string url) { m_Url = url; }

        public string url { get { return m_Url; } }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return "stand-in: no network"; } }
        public string text { get { return ""; } }
        public byte[] bytes { get { return new byte[0]; } }
        public Texture2D texture { get { return new Texture2D(); } }
        public override bool keepWaiting { get { return false; } }
        public void Dispose() { }
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { Debug.Log("ScreenCapture.CaptureScreenshot: " + filename + " (nothing is drawn)"); }
        public static void CaptureScreenshot(string filename, int superSize) { CaptureScreenshot(filename); }
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                         * Matrix4x4.TRS(new Vector3(-p.x, -p.y, 0f), Quaternion.identity, Vector3.one)
                         * GUI.matrix;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
        public static void Space(float pixels) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    // the one local user of the stand-in: never signed in; signing in answers false
    internal sealed class LocalUser : ILocalUser
    {
        internal static readonly LocalUser Instance = new LocalUser();
        public bool authenticated { get { return false; } }
        public string userName { get { return ""; } }
        public string id { get { return "0"; } }
        public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
    }
}

// The game names these namespaces in `using` directives but calls nothing in them. A namespace of a
// referenced assembly exists only through a public type, so each holds one small anchor type.
namespace UnityEngine.SocialPlatforms.GameCenter
{
    public sealed class GameCenterPlatform { private GameCenterPlatform() { } }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { internal AudioMixerGroup() { } }
}

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest { private UnityWebRequest() { } }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour { internal PlayableDirector() { } }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : userMessage + "\n" + message) { }
    }
}
