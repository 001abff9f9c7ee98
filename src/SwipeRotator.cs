using UnityEngine;

/// <summary>
/// Turns the avatar it sits on about its vertical axis while the player drags across the screen
/// (UserInput.IsDrag). Init starts listening, DeInit stops.
/// </summary>
public class SwipeRotator : MonoBehaviour
{
    /// <summary>Degrees turned per pixel of horizontal drag.</summary>
    public float _DegreesPerPixel = 0.5f;

    bool mIsActive = false;
    Vector3 mLastPointer;
    bool mWasDragging = false;

    public bool pIsActive
    {
        get { return mIsActive; }
    }

    public void Init()
    {
        mIsActive = true;
        mWasDragging = false;
    }

    public void DeInit()
    {
        mIsActive = false;
        mWasDragging = false;
    }

    void Update()
    {
        if (!mIsActive || !UserInput.IsDrag)
        {
            mWasDragging = false;
            return;
        }

        Vector3 pointer = Input.mousePosition;
        if (mWasDragging)
        {
            // Dragging to the left turns the avatar to its right, as if pushing it round.
            float deltaX = pointer.x - mLastPointer.x;
            transform.localRotation = transform.localRotation * Quaternion.Euler(0f, -deltaX * _DegreesPerPixel, 0f);
        }
        mLastPointer = pointer;
        mWasDragging = true;
    }
}
