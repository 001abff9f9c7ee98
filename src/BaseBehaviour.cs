using UnityEngine;

/// <summary>
/// MonoBehaviour base of the game's scene components, with a helper for log messages.
/// </summary>
public class BaseBehaviour : MonoBehaviour
{
	/// <summary>
	/// The object's path in the scene hierarchy, root first, e.g. "[UI]/Anchor/Panel".
	/// </summary>
	public string GetObjectPath()
	{
		Transform lTransform = transform;
		string lPath = lTransform.name;
		while (lTransform.parent != null)
		{
			lTransform = lTransform.parent;
			lPath = lTransform.name + "/" + lPath;
		}
		return lPath;
	}
}
