/*
 * Keeps at most one instance per resource path, parented under contentParent, and destroys
 * instances on request.
 */
using System.Collections.Generic;
using UnityEngine;
using SelneRa;

// Dynamically loads heavy content such as arenas, characters, balls on demand, but unloads all other heavy content when a new one arrives.

public class ContentLoader : Singleton<ContentLoader>
{
    private Dictionary<string, GameObject> content = new Dictionary<string, GameObject>();
    public Transform contentParent;
    [SerializeField]
    private SkinLoader _skinLoader;
    public static SkinLoader skinLoader { get { return Instance._skinLoader; } }

    private void Awake()
    {
        RegisterSingleton(this);
    }

    public void LoadContent(string contentPath)
    {
        LoadContent(contentPath, true);
    }

    public void LoadContent(string contentPath, bool unloadOtherContent)
    {
        // A path that is already loaded is a no-op, so in that case other content is not unloaded
        // either.
        if(!content.ContainsKey(contentPath))
        {
            if(unloadOtherContent)
            {
                UnloadAllContent();
            }
            GameObject instance = Instantiate(ResourceManager.LoadFromResources(contentPath)) as GameObject;
            content.Add(contentPath, instance);
            instance.transform.parent = contentParent;
        }
    }

    public void UnloadContent(string contentPath)
    {
        if(content.ContainsKey(contentPath))
        {
            Destroy(content[contentPath]);
            content.Remove(contentPath);
        }
    }

    public void UnloadAllContent()
    {
        foreach(KeyValuePair<string, GameObject> item in content)
        {
            Destroy(item.Value);
        }
        // Replaced with a new dictionary after the loop rather than removing entries while
        // iterating, which would throw.
        content = new Dictionary<string, GameObject>();
    }
}
