using UnityEngine;

/// <summary>
/// Tracks the pointer (mouse or first touch) so that menus can tell a drag across the screen, such
/// as turning the avatar, from a tap. Lives in the scene; IsDrag stays false without it.
/// </summary>
public class UserInput : MonoBehaviour
{
	/// <summary>
	/// Distance in pixels the pointer must move while held before the press counts as a drag.
	/// </summary>
	public float _DragThreshold = 10f;

	/// <summary>
	/// True while the pointer is held and has moved past _DragThreshold since it was pressed.
	/// </summary>
	public static bool IsDrag { get; private set; }

	private Vector3 mPressPosition;

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			mPressPosition = Input.mousePosition;
			IsDrag = false;
		}
		else if (Input.GetMouseButton(0))
		{
			if (!IsDrag && (Input.mousePosition - mPressPosition).magnitude > _DragThreshold)
			{
				IsDrag = true;
			}
		}
		else
		{
			IsDrag = false;
		}
	}

	void OnDisable()
	{
		IsDrag = false;
	}
}
