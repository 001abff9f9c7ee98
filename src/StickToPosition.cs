/*
 * Pins the object to its Start world position, reapplied every LateUpdate, including in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StickToPosition : BaseBehaviour
{    
    private Vector3 mPositionToStick = Vector3.zero;

    void Start ()
    {
        mPositionToStick = transform.position;
    }

    void LateUpdate ()
    {
        transform.position = mPositionToStick;
    }
}
