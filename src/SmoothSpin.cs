using UnityEngine;

/// <summary>
/// Spins the object about _Axis at _DegreesPerSecond; Stop slows it to a halt over _StopDuration.
/// </summary>
public class SmoothSpin : MonoBehaviour
{
    public Vector3 _Axis = Vector3.up;
    public float _DegreesPerSecond = 360f;
    public float _StopDuration = 0.5f;

    private float mSpeedScale = 1f;
    private bool mStopping;

    public bool pIsSpinning
    {
        get { return mSpeedScale > 0f; }
    }

    public void Stop()
    {
        mStopping = true;
    }

    void Update()
    {
        if (mStopping)
        {
            mSpeedScale = _StopDuration > 0f ? Mathf.Max(0f, mSpeedScale - Time.deltaTime / _StopDuration) : 0f;
        }

        if (mSpeedScale > 0f)
        {
            transform.Rotate(_Axis, _DegreesPerSecond * mSpeedScale * Time.deltaTime, Space.Self);
        }
    }
}
