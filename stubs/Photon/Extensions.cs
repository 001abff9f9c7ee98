// Stand-in for the extension methods that Photon PUN classic brings along (vector comparison, dictionary printing).
using System.Collections;
using System.Text;
using UnityEngine;

public static class Extensions
{
    /// <summary>True when the two points are closer than the precision, compared on the squared distance.</summary>
    public static bool AlmostEquals(this Vector3 target, Vector3 second, float sqrMagnitudePrecision)
    {
        return (target - second).sqrMagnitude < sqrMagnitudePrecision;
    }

    /// <summary>The dictionary's entries as "{key=value, ...}", nested dictionaries printed the same way.</summary>
    public static string ToStringFull(this IDictionary origin)
    {
        if (origin == null)
            return "null";
        StringBuilder text = new StringBuilder("{");
        foreach (DictionaryEntry entry in origin)
        {
            if (text.Length > 1)
                text.Append(", ");
            IDictionary inner = entry.Value as IDictionary;
            text.Append(entry.Key).Append('=').Append(inner != null ? inner.ToStringFull() : (entry.Value == null ? "null" : entry.Value.ToString()));
        }
        return text.Append('}').ToString();
    }
}
