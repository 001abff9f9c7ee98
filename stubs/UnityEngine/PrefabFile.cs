// Part of the Unity engine stand-in: prefabs and art as files of the game's data folder. Not a Unity API.
// A prefab is "<path>.prefab", a JSON object tree in its plainest form:
//   { "name": "...", "tag": "...", "active": false, "layer": 5, "position": [x,y,z], "scale": [x,y,z],
//     "components": { "TypeName": { "field or property": value, ... }, ... }, "children": [ { ... } ] }
// A component type is named by its class name (or full name where two share it). A value given to a
// reference (an Object field, or a list or array of them) is the path of an object of the same prefab,
// relative to the component's object ("" is that object) or else to the root ("/" is the root, "/a/b" a path from it),
// taken as the field's type (GameObject, Transform or component);
// a reference to art is the name of a blank placeholder, one to a data asset (a ScriptableObject) its path in the
// data folder; an Animation's "clips" lists its clips by name; an asset the component holds as its own (an
// Animator's controller: its states, transitions and clips with their events) is a JSON object of its members;
// null leaves the field empty (the host's rules do not fill it); other values are JSON of the field's type. Resources.Load returns the tree as a GameObject asset: in no
// scene, never switched on, never started; Instantiate clones it. The fields the file leaves unset are
// filled by PrefabFile.fill, which the host sets to the same rules it uses for scene objects.
// Art is a blank placeholder: an empty file "<path>.<ext>" (.png/.jpg/.tga a texture, .mat a material,
// .fbx a model: a GameObject with a SkinnedMeshRenderer and a blank mesh, .anim a clip, .wav/.ogg/.mp3
// an audio clip), or, for every path of a folder that holds no file of its own, a file "_blank.<ext>".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PrefabFile
    {
        public const string Extension = ".prefab";
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly string[] ArtExtensions = { ".png", ".jpg", ".tga", ".mat", ".fbx", ".anim", ".wav", ".ogg", ".mp3" };
        static Dictionary<string, List<Type>> s_Types;

        /// <summary>Fills the fields that a prefab file leaves unset (the host's scene rules); null leaves them.</summary>
        public static Action<GameObject> fill;

        // the fields that the file gives as null (left empty in the editor), while fill runs
        static readonly HashSet<KeyValuePair<object, string>> s_Empty = new HashSet<KeyValuePair<object, string>>();

        /// <summary>True while fill runs for a field that the prefab file gives as null: it stays empty.</summary>
        public static bool LeftEmpty(object target, string field)
        {
            return s_Empty.Contains(new KeyValuePair<object, string>(target, field));
        }

        /// <summary>The prefab at path as a GameObject asset, or null when there is no such file.</summary>
        internal static GameObject Load(string fullPath)
        {
            string file = fullPath + Extension;
            if (!File.Exists(file)) return null;
            JObject tree = JObject.Parse(File.ReadAllText(file));
            GameObject root = Build(tree, null, Path.GetFileName(fullPath));
            // Values after every object exists, so that a reference can point anywhere in the tree.
            SetValues(tree, root, root);
            if (fill != null) fill(root);
            s_Empty.Clear();
            return root;
        }

        static GameObject Build(JObject node, Transform parent, string defaultName)
        {
            // The root stays "building": it and its tree are an asset, outside every scene.
            GameObject go = new GameObject((string)node["name"] ?? defaultName, true);
            if (parent != null)
            {
                go.m_Building = false;
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            go.m_WasActive = false;
            if (node["active"] != null) go.m_ActiveSelf = (bool)node["active"];
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];
            if (node["position"] != null) go.transform.localPosition = node["position"].ToObject<float[]>().ToVector3();
            if (node["scale"] != null) go.transform.localScale = node["scale"].ToObject<float[]>().ToVector3();
            JObject components = node["components"] as JObject;
            if (components != null)
                foreach (JProperty c in components.Properties())
                    go.CreateComponent(ComponentType(c.Name));
            JArray children = node["children"] as JArray;
            if (children != null)
                foreach (JObject child in children)
                    Build(child, go.transform, "GameObject");
            return go;
        }

        static void SetValues(JObject node, GameObject go, GameObject root)
        {
            JObject components = node["components"] as JObject;
            if (components != null)
                foreach (JProperty c in components.Properties())
                {
                    Component component = go.GetComponent(ComponentType(c.Name));
                    foreach (JProperty value in ((JObject)c.Value).Properties())
                        Set(component, value.Name, value.Value, go.transform, root);
                }
            JArray children = node["children"] as JArray;
            if (children != null)
                for (int i = 0; i < children.Count; i++)
                    SetValues((JObject)children[i], go.transform.GetChild(i).gameObject, root);
        }

        static void Set(object target, string name, JToken value, Transform at, GameObject root)
        {
            // An Animation's clips (blank, by name), as the editor lists them on the component.
            if (target is Animation && name == "clips")
            {
                foreach (JToken clip in (JArray)value)
                    ((Animation)target).AddClip((AnimationClip)Blank(typeof(AnimationClip), (string)clip), (string)clip);
                return;
            }
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    if (value.Type == JTokenType.Null) s_Empty.Add(new KeyValuePair<object, string>(target, name));
                    f.SetValue(target, Value(value, f.FieldType, f.GetValue(target), at, root));
                    return;
                }
                PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Value(value, p.PropertyType, p.CanRead ? p.GetValue(target) : null, at, root));
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        static object Value(JToken value, Type type, object current, Transform at, GameObject root)
        {
            if (value.Type == JTokenType.Null) return null;
            if (typeof(Object).IsAssignableFrom(type) && !(value is JObject)) return Reference((string)value, type, at, root);
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && typeof(IList).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;
            if (element != null && value is JArray)
            {
                JArray items = (JArray)value;
                IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = Value(items[i], element, null, at, root);
                    if (type.IsArray) list[i] = item;
                    else list.Add(item);
                }
                return list;
            }
            if (value is JObject && !type.IsPrimitive && type != typeof(string) && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal)))
            {
                object made = current ?? Activator.CreateInstance(type, true);
                foreach (JProperty member in ((JObject)value).Properties())
                    Set(made, member.Name, member.Value, at, root);
                return made;
            }
            if (type == typeof(Vector3) && value is JArray) return value.ToObject<float[]>().ToVector3();
            return value.ToObject(type);
        }

        static Object Reference(string path, Type type, Transform from, GameObject root)
        {
            // Art is named, and blank.
            if (Resources.IsArt(type)) return Blank(type, path);
            // A data asset is a file of the data folder.
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Resources.Load(path, type);
            Transform at = string.IsNullOrEmpty(path) ? from : path.StartsWith("/", StringComparison.Ordinal) ? root.transform.Find(path) : from.Find(path) ?? root.transform.Find(path);
            if (at == null) throw new ArgumentException("prefab " + root.name + ": no object at \"" + path + "\"");
            if (type == typeof(GameObject) || type == typeof(Object)) return at.gameObject;
            Component c = at.GetComponent(type);
            if (c == null) throw new ArgumentException("prefab " + root.name + ": no " + type.Name + " at \"" + path + "\"");
            return c;
        }

        static Vector3 ToVector3(this float[] v) { return new Vector3(v[0], v[1], v[2]); }

        static Type ComponentType(string name)
        {
            if (s_Types == null)
            {
                s_Types = new Dictionary<string, List<Type>>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) continue;
                        foreach (string key in t.Name == t.FullName ? new[] { t.Name } : new[] { t.Name, t.FullName })
                        {
                            List<Type> list;
                            if (!s_Types.TryGetValue(key, out list)) s_Types[key] = list = new List<Type>();
                            list.Add(t);
                        }
                    }
                }
            }
            List<Type> found;
            if (!s_Types.TryGetValue(name, out found) || found.Count != 1)
                throw new ArgumentException("prefab component \"" + name + "\": " + (found == null ? "no such class" : "name it in full"));
            return found[0];
        }

        /// <summary>The blank art placeholder at path (a file of its own, or its folder's "_blank" file), or null.</summary>
        internal static Object LoadArt(string fullPath)
        {
            foreach (string ext in ArtExtensions)
                if (File.Exists(fullPath + ext)) return Blank(ext, Path.GetFileName(fullPath));
            string folder = Path.GetDirectoryName(fullPath);
            foreach (string ext in ArtExtensions)
                if (File.Exists(Path.Combine(folder, "_blank" + ext))) return Blank(ext, Path.GetFileName(fullPath));
            return null;
        }

        static Object Blank(string ext, string name)
        {
            Object art;
            switch (ext)
            {
                case ".mat": art = Blank(typeof(Material)); break;
                case ".anim": art = new AnimationClip(); break;
                case ".wav": case ".ogg": case ".mp3": art = Blank(typeof(AudioClip)); break;
                case ".fbx":
                    GameObject model = new GameObject(name, true);
                    model.m_WasActive = false;
                    ((SkinnedMeshRenderer)model.CreateComponent(typeof(SkinnedMeshRenderer))).sharedMesh = new Mesh();
                    art = model;
                    break;
                default: art = new Texture2D(); break;
            }
            art.name = name;
            return art;
        }

        static Object Blank(Type type, string name)
        {
            Object art = Blank(type);
            art.name = name;
            return art;
        }

        /// <summary>A blank placeholder of an art type asked for by type.</summary>
        internal static Object Blank(Type type)
        {
            if (type == typeof(Material)) return new Material((Shader)null);
            Type make = type.IsAbstract || type == typeof(Texture) ? typeof(Texture2D) : type;
            try { return (Object)Activator.CreateInstance(make, true); }
            catch (MissingMethodException) { return (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(make); }
        }
    }
}
