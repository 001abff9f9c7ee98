/*
 * On start, gathers every material on this object's child renderers that uses one specific shader
 * and hands the set to the crowd manager, replacing any earlier list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowdManagerAdder : MonoBehaviour {

    void Start () {
        List<Material> mats = new List<Material> ();

        Renderer[] rends = gameObject.GetComponentsInChildren<Renderer> ();

        foreach (Renderer rend in rends) {
            for (int i = 0; i < rend.materials.Length; i++) {
                if (rend.materials[i].shader.name == "Bully!/Unlit/SpriteRampColor") {
                    mats.Add (rend.materials[i]);
                }
            }
        }

        CrowdManager.Instance.UpdateCrowdMaterials (mats.ToArray ());
    }
}
