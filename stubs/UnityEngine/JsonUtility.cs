// Stand-in for UnityEngine.JsonUtility (Unity engine), handed on to Newtonsoft.Json with Unity's rules of
// what is serialized: public fields and [SerializeField] fields, not properties, not [NonSerialized].
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, UnityJson.Settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        /// <summary>
        /// Unity throws an ArgumentException when asked to build a new MonoBehaviour or
        /// ScriptableObject this way; this stub makes no such check and leaves creating the
        /// instance to Newtonsoft.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonConvert.DeserializeObject(json, type, UnityJson.Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, UnityJson.Settings);
        }
    }

    // Newtonsoft settings that follow Unity's serializer (fields only); used by JsonUtility and Resources
    internal static class UnityJson
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        private sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object)
                     && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    // Unity also skips fields whose class type lacks [Serializable] and cannot
                    // store dictionaries; this loop checks neither, so this stub serializes such
                    // fields.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                        if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo)
                {
                    p.Readable = true;
                    p.Writable = true;
                }
                return p;
            }
        }
    }
}
