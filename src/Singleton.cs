using UnityEngine;

/// <summary>
/// Base of the game's manager components: one instance of T per scene, reached through Instance.
/// A manager registers itself with RegisterSingleton (usually in Awake); until then Instance looks
/// the component up in the scene. Nothing is created on demand, so HasInstance tells whether one
/// has registered.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T mInstance = null;

	/// <summary>
	/// The registered instance, or the first active one found in the scene, or null.
	/// A destroyed instance reads as null and is looked up again.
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
	/// True when an instance has registered and is not destroyed. It does not search the scene,
	/// so a manager can ask it in its own Awake before registering.
	/// </summary>
	public static bool HasInstance()
	{
		return mInstance != null;
	}

	/// <summary>
	/// Makes inInstance the one Instance returns; a later registration replaces an earlier one.
	/// </summary>
	protected static void RegisterSingleton(T inInstance)
	{
		mInstance = inInstance;
	}
}
