/*
 * Swaps the materials on groups of renderers at start, in the editor as well because of
 * ExecuteInEditMode. Each group names a material, which is loaded through ResourceManager and
 * assigned to every renderer in that group.
 */
using UnityEngine;
using SelneRa;

[ExecuteInEditMode]
public class ChangeMaterial : MonoBehaviour {
    public Group[] _Groups;

    [System.Serializable]
    public class Group
    {
        public string _MaterialName;
        public Renderer[] _Objects;
    }

    void Start()
    {
        if (_Groups != null)
        {
            for (int i = 0; i < _Groups.Length; ++i)
            {
                // Only the part after the last slash is used as the resource name, e.g.
                // "Folder/Grass" loads "Grass".
                string name = _Groups[i]._MaterialName;
                if (name.Contains("/"))
                {
                    name = name.Substring(name.LastIndexOf('/') + 1);
                }

                Material material = ResourceManager.LoadFromResources<Material>(name);
                // A material that fails to load leaves that group's renderers unchanged.
                if (material != null)
                {
                    for (int j = 0; j < _Groups[i]._Objects.Length; ++j)
                    {
                        _Groups[i]._Objects[j].material = material;
                    }
                }
            }
        }
    }
}
