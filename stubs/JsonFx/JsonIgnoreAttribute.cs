// Stand-in for JsonFx.Json.JsonIgnoreAttribute (JsonFx serializer): marks a member to leave out of JSON. The
// JSON work is handed to Newtonsoft.Json; JsonFxContractResolver makes Newtonsoft leave these members out too.
using System;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    /// <summary>The game puts it on fields, properties and events.</summary>
    public sealed class JsonIgnoreAttribute : Attribute
    {
    }

    /// <summary>Newtonsoft contract resolver that leaves out members marked with JsonFx's [JsonIgnore].</summary>
    public class JsonFxContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
            {
                property.Ignored = true;
            }
            return property;
        }
    }
}
