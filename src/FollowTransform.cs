using UnityEngine;

/// <summary>
/// Keeps this object at its target's position (plus _Offset) while a target is set.
/// </summary>
public class FollowTransform : MonoBehaviour
{
    public Transform _Target;
    public Vector3 _Offset = Vector3.zero;

    void LateUpdate()
    {
        if (_Target != null)
        {
            transform.position = _Target.position + _Offset;
        }
    }
}
