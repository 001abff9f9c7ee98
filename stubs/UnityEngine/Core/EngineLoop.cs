// Part of the Unity engine stand-in: the player loop that the host and the tests drive. Not a Unity API.
// One Step is one frame: clock, pending scene loads and async operations, Start, FixedUpdate and physics,
// Update, Invoke and coroutines, animations and animator graphs, LateUpdate, end-of-frame coroutines, deferred Destroy. Every
// script message is called through Messages.Call, which logs an exception and lets the frame go on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<AsyncOperation> s_Async = new List<AsyncOperation>();
        private static readonly List<Action> s_FrameStartActions = new List<Action>();

        // ---------------------------------------------------------------- public API (host and tests)

        /// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale for game time).</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.BeginFrame(deltaTime);

            Action[] starts = s_FrameStartActions.ToArray();
            s_FrameStartActions.Clear();
            foreach (Action a in starts)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (AsyncOperation op in s_Async.ToArray())
                if (op.TryComplete()) s_Async.Remove(op);

            RunStarts();

            if (Time.fixedDeltaTime > 0f)
            {
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && !Time.inFixedTimeStep)
                {
                    Time.BeginFixed();
                    RunStarts();
                    Broadcast("FixedUpdate");
                    Physics.FixedStep();
                    Coroutines.Resume(Coroutines.Wait.FixedUpdate);
                    Time.EndFixed();
                }
            }

            RunStarts();
            Broadcast("Update");
            Invokes.Run();
            Coroutines.Resume(Coroutines.Wait.Frame);
            Animation.Advance(Time.deltaTime);
            Animator.Advance(Time.deltaTime);
            RunStarts();
            Broadcast("LateUpdate");
            // Nothing is rendered, so WaitForEndOfFrame coroutines resume right after LateUpdate;
            // Unity resumes them only after the frame has been rendered.
            Coroutines.Resume(Coroutines.Wait.EndOfFrame);
            // Due destroys run after the end-of-frame coroutines, so those coroutines still see
            // objects destroyed this frame; Unity finishes destruction before rendering, so before
            // such coroutines resume.
            RunDestroys();
            Input.EndFrame();
            Time.EndFrame();
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        /// <summary>Steps frames until cond() is true (checked before each frame); false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            return RunUntil(cond, maxFrames, 1f / 60f);
        }

        public static bool RunUntil(Func<bool> cond, int maxFrames, float deltaTime)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Step(deltaTime);
            }
            return cond();
        }

        /// <summary>The player's window gains or loses focus (the user leaves the app or comes back): every live script
        /// gets OnApplicationFocus and OnApplicationPause (paused when it loses focus), as the player sends them.</summary>
        public static void SetFocus(bool focus)
        {
            if (focus) BroadcastAll("OnApplicationPause", false);
            BroadcastAll("OnApplicationFocus", focus);
            if (!focus) BroadcastAll("OnApplicationPause", true);
        }

        /// <summary>Destroys every object, clears scenes, invokes and coroutines, resets the clock and input,
        /// and forgets cached PlayerPrefs (the file is read again on next use).</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_GameObjects.ToArray())
                if ((object)g.transform.parent == null && !g.m_Destroyed) DestroyNow(g);
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) DestroyNow(so);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_ScriptableObjects.Clear();
            s_StartQueue.Clear();
            s_DestroyQueue.Clear();
            s_Async.Clear();
            s_FrameStartActions.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            SceneManagement.SceneManager.ResetScenes();
            Time.ResetClock();
            Input.ResetInput();
            PlayerPrefs.Forget();
        }

        // ---------------------------------------------------------------- registry
        internal static void Register(GameObject go) { s_GameObjects.Add(go); }

        internal static void Register(ScriptableObject so) { s_ScriptableObjects.Add(so); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject g in s_GameObjects.ToArray())
                // a tree whose root is still building is a clone being made or a prefab asset: in no scene
                if (!g.m_Destroyed && !g.transform.root.gameObject.m_Building) yield return g;
        }

        internal static List<GameObject> RootObjects(int sceneHandle)
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject g in AllGameObjects())
                if ((object)g.transform.parent == null && g.m_SceneHandle == sceneHandle) roots.Add(g);
            return roots;
        }

        internal static int RootIndex(GameObject go)
        {
            return RootObjects(go.m_SceneHandle).IndexOf(go);
        }

        internal static IEnumerable<Object> EnumerateObjects(Type type, bool includeInactive)
        {
            foreach (GameObject g in AllGameObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
                if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
        }

        internal static void AddAsync(AsyncOperation op) { s_Async.Add(op); }

        internal static void AtFrameStart(Action a) { s_FrameStartActions.Add(a); }

        // ---------------------------------------------------------------- life cycle
        internal static void OnComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null) return;
            s_Behaviours.Add(mb);
            GameObject go = c.m_GameObject;
            if (go.m_WasActive && go.activeInHierarchy) Activate(mb);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

        private static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.CallMessage(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                if (!mb.m_Started) s_StartQueue.Add(mb);
                Messages.CallMessage(mb, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            Messages.CallMessage(mb, "OnDisable");
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if ((object)mb == null)
            {
                if (!b.m_Destroyed && b.isActiveAndEnabled && b.m_GameObject.m_WasActive) b.OnEngineEnabled();
                return;
            }
            if (mb.m_Destroyed || (object)mb.m_GameObject == null) return;
            GameObject go = mb.m_GameObject;
            if (!go.m_WasActive || !go.activeInHierarchy) return;
            if (mb.m_Enabled) Activate(mb);
            else Deactivate(mb);
        }

        // announces a change of activeInHierarchy below (and including) go to the scripts
        internal static void RefreshActivation(GameObject go)
        {
            if (go.m_Destroyed || go.m_Building) return;
            bool now = go.activeInHierarchy;
            if (now == go.m_WasActive) return;
            go.m_WasActive = now;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                Behaviour part = c as Behaviour;
                if ((object)mb == null && (object)part != null && now && !part.m_Destroyed && part.m_Enabled) part.OnEngineEnabled();
                if ((object)mb == null || mb.m_Destroyed) continue;
                if (now)
                {
                    if (go.activeInHierarchy) Activate(mb);
                }
                else
                {
                    Deactivate(mb);
                    Coroutines.Stop(mb, co => true);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                RefreshActivation(child.m_GameObject);
        }

        private static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_Destroyed || mb.m_Started) continue;
                    if (!mb.isActiveAndEnabled) continue; // queued again at its next OnEnable
                    mb.m_Started = true;
                    Messages.CallMessage(mb, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || !mb.m_EnableCalled) continue;
                if (!mb.m_GameObject.activeInHierarchy) continue;
                Messages.CallMessage(mb, message);
            }
        }

        // a message to every live script (OnApplicationQuit, OnApplicationPause...)
        internal static void BroadcastAll(string message, object value)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Awoken) continue;
                System.Reflection.MethodInfo m = Messages.FindMethod(mb.GetType(), message, value);
                if (m != null) Messages.Call(mb, m, value);
            }
        }

        // ---------------------------------------------------------------- destroy
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.m_DestroyQueued && delay <= 0f)
            {
                // an earlier delayed request is brought forward
                s_DestroyQueue.RemoveAll(p => ReferenceEquals(p.Key, obj));
            }
            else if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> p in s_DestroyQueue.ToArray())
            {
                if (p.Value > Time.time) continue;
                s_DestroyQueue.Remove(p);
                if (!p.Key.m_Destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if ((object)go != null) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if ((object)c != null) { DestroyComponent(c); return; }
            ScriptableObject so = obj as ScriptableObject;
            if ((object)so != null)
            {
                so.CallMessage("OnDisable");
                so.CallMessage("OnDestroy");
                s_ScriptableObjects.Remove(so);
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            go.Walk(true, g => { tree.Add(g); return true; });
            foreach (GameObject g in tree)
            {
                bool wasActive = g.m_WasActive;
                g.m_WasActive = false;
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null && !mb.m_Destroyed && wasActive) Deactivate(mb);
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null && !mb.m_Destroyed && mb.m_Awoken) Messages.CallMessage(mb, "OnDestroy");
                }
            }
            if ((object)go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components) ForgetComponent(c);
                g.m_Destroyed = true;
                s_GameObjects.Remove(g);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                Deactivate(mb);
                if (mb.m_Awoken) Messages.CallMessage(mb, "OnDestroy");
            }
            if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            ForgetComponent(c);
        }

        private static void ForgetComponent(Component c)
        {
            c.m_Destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null) return;
            Coroutines.Stop(mb, co => true);
            Invokes.Cancel(mb, null);
            s_Behaviours.Remove(mb);
            s_StartQueue.Remove(mb);
        }
    }
}
