// Stand-in for UnityEngine.GameObject (Unity engine): a named node holding a Transform and components,
// active/inactive, layer, tag; lookups (GetComponent..., Find, FindWithTag) and messages by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Building;          // true while Instantiate assembles a clone (no life cycle yet)
        internal bool m_WasActive;         // activeInHierarchy as last announced to the components
        internal bool m_DontDestroyOnLoad;
        internal int m_SceneHandle;
        private int m_Layer;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            if (components != null)
                foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool building)
        {
            base.SetName(name);
            m_Building = building;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_SceneHandle = SceneManagement.SceneManager.ActiveHandle;
            EngineLoop.Register(this);
            m_WasActive = !building;
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored here, unlike Unity, where a layer outside 0 to 31 is refused with
            // a logged error.
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here, and null or empty becomes "Untagged". Unity accepts
            // only tags defined in the project's tag list and reports an error for any other.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// An unknown tag simply compares unequal here, unlike Unity, which reports an error when
        /// the tag is not defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public SceneManagement.Scene scene
        {
            get { return new SceneManagement.Scene(m_Transform.root.gameObject.m_SceneHandle); }
        }

        // ---------------------------------------------------------------- activity
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    GameObject g = t.m_GameObject;
                    if (!g.m_ActiveSelf || g.m_Building) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineLoop.RefreshActivation(this);
        }

        // ---------------------------------------------------------------- components
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }
            if (componentType == typeof(Transform)) return m_Transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            }
            Component c = CreateComponent(componentType);
            EngineLoop.OnComponentAdded(c);
            return c;
        }

        // creates and attaches a component without running its life cycle
        internal Component CreateComponent(Type componentType)
        {
            GameObject previous = Component.s_Constructing;
            Component.s_Constructing = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                Component.s_Constructing = previous;
            }
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        private static bool Alive(Component c) { return (object)c != null && !c.m_Destroyed; }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (Alive(c) && c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            if (type == null) return null;
            foreach (Component c in m_Components)
                if (Alive(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (Alive(c) && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (Alive(c) && c is T) results.Add((T)(object)c);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components)
                if (Alive(c) && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        // pre-order walk of this object and its descendants
        internal void Walk(bool includeInactive, Func<GameObject, bool> visit)
        {
            WalkInner(includeInactive, visit);
        }

        private bool WalkInner(bool includeInactive, Func<GameObject, bool> visit)
        {
            if (m_Destroyed) return true;
            if (!includeInactive && !activeInHierarchy) return true;
            if (!visit(this)) return false;
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (!child.m_GameObject.WalkInner(includeInactive, visit)) return false;
            return true;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = default(T);
            bool done = false;
            Walk(includeInactive, g =>
            {
                T c = g.GetComponent<T>();
                if (c != null) { found = c; done = true; return false; }
                return true;
            });
            return done ? found : default(T);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = null;
            Walk(includeInactive, g => { found = g.GetComponent(type); return found == null; });
            return found;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Walk(includeInactive, g =>
            {
                foreach (Component c in g.m_Components)
                    if (Alive(c) && c is T) results.Add((T)(object)c);
                return true;
            });
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            Walk(includeInactive, g => { list.AddRange(g.GetComponents(type)); return true; });
            return list.ToArray();
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!includeInactive && !g.activeInHierarchy) continue;
                T c = g.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---------------------------------------------------------------- messages
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            Walk(false, g => { received |= Messages.Send(g, methodName, parameter); return true; });
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---------------------------------------------------------------- find
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject g in EngineLoop.AllGameObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (parts.Length == 1)
                {
                    if (g.name == name) return g;
                    continue;
                }
                if (MatchesPath(g, parts, rooted)) return g;
            }
            return null;
        }

        private static bool MatchesPath(GameObject g, string[] parts, bool rooted)
        {
            Transform t = g.m_Transform;
            int last = parts.Length - 1;
            int first = rooted ? 1 : 0;
            for (int i = last; i >= first; i--)
            {
                if ((object)t == null || t.m_GameObject.name != parts[i]) return false;
                t = t.m_Parent;
            }
            return !rooted || (object)t == null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined in the project gives null in this stub, the same as a defined
        /// tag with no active holder, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineLoop.AllGameObjects())
                if (g.activeInHierarchy && g.m_Tag == tag) return g;
            return null;
        }

        /// <summary>
        /// A tag that is not defined in the project gives an empty array in this stub, unlike
        /// Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in EngineLoop.AllGameObjects())
                if (g.activeInHierarchy && g.m_Tag == tag) list.Add(g);
            return list.ToArray();
        }
    }
}
