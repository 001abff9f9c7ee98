using UnityEngine;

/// <summary>
/// The camera that frames the avatar in the locker room. Init puts it back on the pose it had when
/// the scene was built and turns its camera on; DeInit turns the camera off.
/// </summary>
public class LockerRoomCamera : MonoBehaviour
{
    public Camera _Camera;

    Vector3 mStartPosition;
    Quaternion mStartRotation;
    bool mStartPoseKept = false;

    void Awake()
    {
        if (_Camera == null)
        {
            _Camera = GetComponent<Camera>();
        }
        KeepStartPose();
    }

    void KeepStartPose()
    {
        if (!mStartPoseKept)
        {
            mStartPosition = transform.localPosition;
            mStartRotation = transform.localRotation;
            mStartPoseKept = true;
        }
    }

    public void Init()
    {
        KeepStartPose();
        transform.localPosition = mStartPosition;
        transform.localRotation = mStartRotation;
        if (_Camera != null)
        {
            _Camera.enabled = true;
        }
    }

    public void DeInit()
    {
        if (_Camera != null)
        {
            _Camera.enabled = false;
        }
    }
}
