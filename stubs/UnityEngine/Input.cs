// Stand-in for UnityEngine.Input and UnityEngine.Screen (Unity engine): there is no device. Every input is
// idle unless a test sets it (SetKey, SetMouseButton, mousePosition, SetTouches); "Down"/"Up" hold for the first frame after
// a change, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Lists only some of Unity's key codes, so code that names any other member of Unity's KeyCode
    /// will not compile against this stub.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();
        private static readonly bool[] s_Buttons = new bool[3];
        private static readonly bool[] s_PrevButtons = new bool[3];
        private static Touch[] s_Touches = new Touch[0];

        /// <summary>
        /// Settable here so a test can move the pointer, unlike Unity, where mousePosition,
        /// acceleration and deviceOrientation are read-only and come from the device.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Fixed values in this stub: touch is always reported as supported and a mouse never as
        /// present, whatever a test sets.
        /// </summary>
        public static bool touchSupported { get { return true; } }
        public static bool mousePresent { get { return false; } }
        public static Vector3 acceleration { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; }

        // ---- stand-in only: what a test presses
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_Keys.Add(key); else s_Keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (button >= 0 && button < s_Buttons.Length) s_Buttons[button] = down;
        }

        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        // ---- Unity API
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Keys.Contains(key) && s_PrevKeys.Contains(key); }

        public static bool anyKey { get { return s_Keys.Count > 0 || s_Buttons[0] || s_Buttons[1] || s_Buttons[2]; } }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode k in s_Keys) if (!s_PrevKeys.Contains(k)) return true;
                for (int i = 0; i < s_Buttons.Length; i++) if (s_Buttons[i] && !s_PrevButtons[i]) return true;
                return false;
            }
        }

        public static bool GetMouseButton(int button) { return button >= 0 && button < s_Buttons.Length && s_Buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && !s_PrevButtons[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < s_Buttons.Length && !s_Buttons[button] && s_PrevButtons[button]; }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        /// <summary>
        /// Every axis and button name gives 0 or false in this stub, even while SetKey holds a key,
        /// unlike Unity, which reads the Input Manager axes.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }

        internal static void EndFrame()
        {
            s_PrevKeys.Clear();
            s_PrevKeys.UnionWith(s_Keys);
            for (int i = 0; i < s_Buttons.Length; i++) s_PrevButtons[i] = s_Buttons[i];
        }

        internal static void ResetInput()
        {
            s_Keys.Clear(); s_PrevKeys.Clear();
            for (int i = 0; i < s_Buttons.Length; i++) { s_Buttons[i] = false; s_PrevButtons[i] = false; }
            s_Touches = new Touch[0];
            mousePosition = default(Vector3);
            acceleration = default(Vector3);
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    // Stand-in for UnityEngine.Screen: a fixed-size virtual screen that a test may resize.
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; set; } = 160f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        /// <summary>
        /// Always the whole screen in this stub, unlike Unity, where the safe area leaves out
        /// notches and rounded corners.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }

        /// <summary>
        /// Width, height and fullScreen change at once in this stub, unlike Unity, which applies
        /// the new resolution at the end of the frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
