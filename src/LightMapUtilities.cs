/*
 * Reapplies stored lightmap settings to renderers under one or more objects and rebuilds the
 * global lightmap array from them. Each LightmapParams found supplies an index, a scale-offset and
 * a texture. Its sibling Renderer gets the index and offset, and the texture goes into that slot
 * of a fresh array that replaces the scene's lightmaps.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightMapUtilities
{

    public static void RestoreAll(GameObject inObj)
    {
        List<LightmapData> newLightMaps = new List<LightmapData>();

        List<LightmapParams> allParams = new List<LightmapParams>(inObj.GetComponentsInChildren<LightmapParams>());

        foreach (LightmapParams p in allParams)
        {
            Renderer outputRend = p.gameObject.GetComponent<Renderer>();

            if (outputRend == null)
            {
                continue;
            }

            outputRend.lightmapIndex = p.lightmapIndex;
            outputRend.lightmapScaleOffset = p.lightmapScaleOffset;

            // A negative index marks a renderer with no lightmap, so it gets no array slot.
            if (p.lightmapIndex < 0)
            {
                continue;
            }
            // Pads the list so the index is valid; index 3 on an empty list adds four entries,
            // leaving slots 0 to 2 without a texture unless another component fills them.
            while (newLightMaps.Count <= p.lightmapIndex)
            {
                newLightMaps.Add(new LightmapData());
            }
            newLightMaps[p.lightmapIndex].lightmapColor = p.lightmapFar;
        }

        // Replaces the whole array, so lightmaps no component here refers to are dropped.
        LightmapSettings.lightmaps = newLightMaps.ToArray();
        LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;

    }

	public static void RestoreAll(params GameObject [] inObjects)
    {
		List<LightmapData> newLightMaps = new List<LightmapData>();

		List<LightmapParams> allParams = new List<LightmapParams>();
		for(int i = 0; i < inObjects.Length; i++)
		{
			// Components from every object share one list, so objects using the same index write
			// the same slot and the last one processed wins.
			allParams.AddRange( new List<LightmapParams>(inObjects[i].GetComponentsInChildren<LightmapParams>()));	
		}
		

		foreach (LightmapParams p in allParams)
		{
			Renderer outputRend = p.gameObject.GetComponent<Renderer>();
			
			if (outputRend == null)
			{
				continue;
			}

			outputRend.lightmapIndex = p.lightmapIndex;
			outputRend.lightmapScaleOffset = p.lightmapScaleOffset;
			
			if (p.lightmapIndex < 0)
			{
				continue;
			}
			while (newLightMaps.Count <= p.lightmapIndex)
			{
				newLightMaps.Add(new LightmapData());
			}
			newLightMaps[p.lightmapIndex].lightmapColor = p.lightmapFar;
		}

		LightmapSettings.lightmaps = newLightMaps.ToArray();
		LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
		
	}

}
