using UnityEngine;

/// <summary>
/// A GuiPanel of which the scene holds one: Instance reaches it from anywhere. The panel registers
/// itself in Awake; until then Instance looks it up in the scene.
/// </summary>
public abstract class GuiSingleton<T> : GuiPanel where T : MonoBehaviour
{
	private static T mInstance = null;

	/// <summary>
	/// The registered panel, or the first active one found in the scene, or null. A destroyed
	/// panel reads as null.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(T)) as T;
			}
			return mInstance;
		}
	}

	/// <summary>
	/// True when the panel has woken up and is not destroyed; does not search the scene.
	/// </summary>
	public static bool HasInstance()
	{
		return mInstance != null;
	}

	/// <summary>
	/// The first panel of its type to wake becomes the instance, then the panel initialises.
	/// </summary>
	protected override void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this as T;
		}
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (mInstance == this)
		{
			mInstance = null;
		}
	}
}
