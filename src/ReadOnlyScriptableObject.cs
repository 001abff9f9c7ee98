using UnityEngine;
using Newtonsoft.Json;
 
/// <summary>
/// A base wrapping class which encapsulates a ScriptableObject that produces a read-only copy, which mimics the read-only behavior
/// of ScriptableObjects.
/// </summary>
/// <typeparam name="T">Target runtime type.</typeparam>
public abstract class ReadOnlyScriptableObject<T> : ScriptableObject
{
    [JsonIgnore]
    public virtual T ReadOnlyCopy
    {
        get
        {
            // Built lazily on first read; call RefreshReadOnlyObject after changing the asset.
            if (readOnlyCopy == null)
                RefreshReadOnlyObject();

            return readOnlyCopy;
        }
    }

    private T readOnlyCopy;

    public void RefreshReadOnlyObject()
    {
        // A JSON round trip gives a separate instance of T, so editing it leaves the asset
        // unchanged; ReadOnlyCopy is skipped in the JSON to avoid recursion.
        readOnlyCopy = ExtensionMethods.FromJson<T>(ExtensionMethods.ToJson(this));
    }
}
