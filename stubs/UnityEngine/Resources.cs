// Stand-in for UnityEngine.Resources (Unity engine). Reads the game's data folder: the environment
// variable UNITY_RESOURCES_PATH, else "Resources" beside the running program. A TextAsset comes from
// <path>.txt/.xml/.json/.bytes/.csv; a ScriptableObject type from <path>.json (Newtonsoft.Json, fields
// as Unity serializes them); a prefab from <path>.prefab and art as a blank placeholder (PrefabFile.cs);
// anything else that is not there is a failed load: null. A folder asked for as an AssetBundle (or
// an Object) is a bundle of its files: a JSON file whose "m_Script" names a ScriptableObject class is read as
// that class, as Unity's asset files are; other text files are TextAssets.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        private readonly Object m_Asset;
        internal ResourceRequest(Object asset) : base(null) { m_Asset = asset; }
        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };

        internal static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "Resources") : env;
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path) || systemTypeInstance == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            Type t = systemTypeInstance;
            if (typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(ScriptableObject) && !t.IsAbstract)
                return LoadScriptable(path, t);
            if (t.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path);
                if (text != null || !t.IsAssignableFrom(typeof(AssetBundle))) return text;
            }
            if (t == typeof(GameObject) || t == typeof(Object) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject prefab = PrefabFile.Load(FullPath(path));
                if (prefab != null) return t == typeof(GameObject) || t == typeof(Object) ? (Object)prefab : prefab.GetComponent(t);
            }
            // Art types always come back as a blank placeholder named after the path, even when no
            // such file exists, whereas Unity returns null for an asset that is not there.
            if (IsArt(t))
                return Placeholder(path, t);
            if (t == typeof(Object) || t == typeof(GameObject))
            {
                Object art = PrefabFile.LoadArt(FullPath(path));
                if (art != null && t.IsInstanceOfType(art)) return art;
            }
            // Unity does not load a Resources folder as an AssetBundle, so there a folder path
            // gives null, while here it gives a bundle of the folder's files.
            if (t.IsAssignableFrom(typeof(AssetBundle)))
                return LoadBundle(path);
            return null;
        }

        /// <summary>Art that a caller asks for by its type: a texture, material, mesh, clip or sound.</summary>
        internal static bool IsArt(Type t)
        {
            return typeof(Texture).IsAssignableFrom(t) || t == typeof(Material) || t == typeof(Mesh) || t == typeof(AnimationClip) || t == typeof(AudioClip);
        }

        private static AssetBundle LoadBundle(string path)
        {
            string dir = FullPath(path);
            if (!Directory.Exists(dir)) return null;
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            List<string> files = new List<string>(Directory.GetFiles(dir));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string rel = path + "/" + Path.GetFileNameWithoutExtension(file);
                Type script = Path.GetExtension(file) == ".json" ? ScriptType(File.ReadAllText(file)) : null;
                bundle.Add(script != null ? LoadScriptable(rel, script) : (Object)LoadText(rel) ?? PrefabFile.LoadArt(FullPath(rel)));
            }
            return bundle;
        }

        private static Type ScriptType(string json)
        {
            string name;
            try
            {
                Newtonsoft.Json.Linq.JObject o = Newtonsoft.Json.Linq.JObject.Parse(json);
                name = (string)o["m_Script"];
            }
            catch (JsonException) { return null; }
            if (string.IsNullOrEmpty(name)) return null;
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = a.GetType(name, false);
                if (type != null && typeof(ScriptableObject).IsAssignableFrom(type)) return type;
            }
            return null;
        }

        private static string FullPath(string path) { return Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar)); }

        private static TextAsset LoadText(string path)
        {
            string full = FullPath(path);
            foreach (string ext in TextExtensions)
            {
                string file = full + ext;
                if (!File.Exists(file)) continue;
                TextAsset a = new TextAsset(File.ReadAllBytes(file));
                a.name = Path.GetFileName(path);
                return a;
            }
            return null;
        }

        private static ScriptableObject LoadScriptable(string path, Type t)
        {
            string file = FullPath(path) + ".json";
            if (!File.Exists(file)) return null;
            ScriptableObject so = ScriptableObject.CreateInstance(t);
            if (so == null) return null;
            try
            {
                JsonConvert.PopulateObject(File.ReadAllText(file), so, UnityJson.Settings);
            }
            catch (JsonException e)
            {
                Debug.LogException(e);
                return null;
            }
            so.name = Path.GetFileName(path);
            return so;
        }

        private static Object Placeholder(string path, Type t)
        {
            Object art = PrefabFile.Blank(t);
            art.name = Path.GetFileName(path);
            return art;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string dir = FullPath((path ?? "").Replace('\\', '/').Trim('/'));
            if (!Directory.Exists(dir)) return list.ToArray();
            HashSet<string> seen = new HashSet<string>();
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string rel = Path.GetRelativePath(Root, file).Replace(Path.DirectorySeparatorChar, '/');
                int dot = rel.LastIndexOf('.');
                if (dot > 0) rel = rel.Substring(0, dot);
                if (!seen.Add(rel)) continue;
                Object o = Load(rel, systemTypeInstance);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        /// <summary>
        /// The asset is loaded synchronously within the call, so the request already holds it,
        /// while Unity loads it in the background and fills in asset later.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(Load(path, typeof(T))); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }

        /// <summary>
        /// Nothing is unloaded here, while Unity frees the assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(null); }

        /// <summary>
        /// An empty body: the asset stays as it is, while Unity unloads it from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in EngineLoop.EnumerateObjects(typeof(T), true)) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // Like the engine, the array is of the type asked for, so callers can cast it (as X[]).
            List<Object> list = new List<Object>(EngineLoop.EnumerateObjects(type, true));
            Object[] found = (Object[])Array.CreateInstance(type, list.Count);
            list.CopyTo(found);
            return found;
        }
    }
}
