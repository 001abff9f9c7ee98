/*
 * Holds one kick result: the flick it came from, the locked viewport heading, and the goal-plane
 * target with a flag for whether the plane was hit.
 */
using UnityEngine;

public struct KickData
{
	public FlickData flickData;
	public bool isValid;
	public Vector3 worldTarget;
	public Vector2 viewportHeading;
	
	public override string ToString()
	{
		return "[KickData]\n" +
				"FlickData:\n" +
				flickData +
				"\n\n" +
			"IsValid:" + isValid + "\n" +
			"worldTarget:" + worldTarget + "\n" +
			"viewportHeading:" + viewportHeading + "\n" + "\n"+"\n";
	}
}
