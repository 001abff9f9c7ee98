/*
 * Draws a sphere gizmo of radius _Radius at the object's position, yellow normally and red while
 * selected, and switches itself off once play starts.
 */
using UnityEngine;

//----------------------------------------------------------------------------
// DebugMarker
//----------------------------------------------------------------------------
public class DebugMarker : BaseBehaviour
{
	public Color	_Color = Color.yellow;
	public Color	_SelectedColor = Color.red;
	public float	_Radius = 25.0f;
	
	void Start()
	{
		// Turns the behaviour off as soon as play starts.
		enabled = false;
	}

    public void OnDrawGizmos()
    {
        Gizmos.color = _Color;
        Gizmos.DrawSphere( transform.position, _Radius );
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = _SelectedColor;
        Gizmos.DrawSphere( transform.position, _Radius );
    }
}
