// Part of the Unity engine stand-in: Object.Instantiate. A GameObject (or a component's GameObject) is
// cloned with its whole tree; every component is created afresh and gets the fields that Unity would
// serialize (public or [SerializeField], not [NonSerialized]; all fields of the stand-in's own engine
// components but delegates and events, which Unity never copies), with references into the cloned tree pointing at the clones. Other objects (materials,
// scriptable objects...) are copied field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 10;
        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if ((object)srcGo == null && (object)srcComp != null) srcGo = srcComp.gameObject;
            if ((object)srcGo == null) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            Transform rt = root.transform;
            Transform st = srcGo.transform;

            if (position.HasValue)
            {
                if ((object)parent != null) rt.SetParent(parent, false);
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if ((object)parent != null)
            {
                if (worldSpace)
                {
                    rt.localPosition = st.position;
                    rt.localRotation = st.rotation;
                    rt.localScale = st.lossyScale;
                    rt.SetParent(parent, true);
                }
                else rt.SetParent(parent, false);
            }

            // components get their fields only now, so that every clone exists for the remapping
            foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(map))
            {
                Component from = p.Key as Component;
                if ((object)from == null || from is Transform) continue;
                CopyFields(from, p.Value, from.GetType(), map, 0);
            }

            root.m_Building = false;
            foreach (GameObject g in Tree(root)) g.m_WasActive = false;
            foreach (GameObject g in Tree(root))
                foreach (Component c in g.m_Components)
                    if (c is MonoBehaviour) EngineLoop.RegisterBehaviour((MonoBehaviour)c);
            EngineLoop.RefreshActivation(root);

            return (object)srcComp != null ? (Object)map[srcComp] : root;
        }

        private static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform.m_Children.ToArray())
                foreach (GameObject d in Tree(c.m_GameObject)) yield return d;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, true);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.hideFlags = src.hideFlags;
            Transform s = src.transform, d = dst.transform;
            d.localPosition = s.localPosition;
            d.localRotation = s.localRotation;
            d.localScale = s.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = dst.CreateComponent(c.GetType());
                Behaviour b = c as Behaviour;
                if ((object)b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in s.m_Children)
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Building = false;
                cc.transform.m_Parent = d;
                d.m_Children.Add(cc.transform);
            }
            return dst;
        }

        private static Object CloneAsset(Object original)
        {
            // The memberwise copy runs first, so every field that CopyFields later skips (private
            // fields without SerializeField, readonly and NonSerialized ones) keeps the original's
            // value, and reference values are shared with it. Unity builds the clone as a fresh
            // instance, so those fields get their constructor or initializer values there instead.
            Object fresh = original.MemberwiseCopy();
            FieldInfo id = typeof(Object).GetField("m_InstanceID", BindingFlags.Instance | BindingFlags.NonPublic);
            id.SetValue(fresh, new Object().GetInstanceID());
            fresh.m_Destroyed = false;
            fresh.m_DestroyQueued = false;
            fresh.name = original.name + "(Clone)";
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            map[original] = fresh;
            CopyFields(original, fresh, original.GetType(), map, 0);
            ScriptableObject so = fresh as ScriptableObject;
            if ((object)so != null) so.OnCreated();
            return fresh;
        }

        // the fields copied by Instantiate for this declared type (base types handled by the caller's walk)
        private static FieldInfo[] CopiedFields(Type t)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(t, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            bool engine = t.Assembly == s_EngineAssembly;
            foreach (FieldInfo f in t.GetFields(Flags))
            {
                if (f.IsLiteral) continue;
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform)) continue;
                if (engine)
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsInitOnly || IsCollection(f.FieldType)) list.Add(f);
                    continue;
                }
                if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) continue;
                if (!Serializable(f.FieldType)) continue;
                list.Add(f);
            }
            result = list.ToArray();
            s_Fields[t] = result;
            return result;
        }

        private static bool IsCollection(Type t)
        {
            return t.IsArray || (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)));
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !t.IsArray) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == s_EngineAssembly) return true;
            return (t.Attributes & TypeAttributes.Serializable) != 0 || t.GetCustomAttribute(typeof(SerializableAttribute)) != null;
        }

        internal static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in CopiedFields(t))
                    f.SetValue(to, CloneValue(f.GetValue(from), map, depth + 1));
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null in a copied field stays null in the clone. Unity's serializer instead gives
            // null fields of [Serializable] classes, arrays and lists a new empty value.
            if (v == null) return null;
            Object o = v as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (v is Delegate) return null;
            if (t.IsPrimitive || t.IsEnum || v is string || depth > MaxDepth) return v;
            if (t.IsValueType)
            {
                if (t.Assembly == s_EngineAssembly || t.Namespace == "System") return v;
                object boxed = v;
                CopyFields(v, boxed, t, map, depth);
                return boxed;
            }
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in src) copy.Add(CloneValue(e, map, depth + 1));
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary src = (IDictionary)v;
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in src) copy[e.Key] = CloneValue(e.Value, map, depth + 1);
                return copy;
            }
            if (!((t.Attributes & TypeAttributes.Serializable) != 0 || t.Assembly == s_EngineAssembly) || t.Namespace == "System" || t.Namespace != null && t.Namespace.StartsWith("System."))
                return v;
            // The copy is built from the value's runtime type, so a field declared as a base class
            // keeps a subclass instance along with its extra fields. Without SerializeReference,
            // Unity's serializer stores only the declared type, so the Unity clone would hold a
            // base-class instance.
            object fresh = t.GetConstructor(Flags, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, fresh, t, map, depth);
            return fresh;
        }
    }
}
