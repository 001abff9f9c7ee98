using System;
using UnityEngine;

/// <summary>
/// The aim control of a kick: a handle the player drags from the ghost ball (its screen position
/// is the aim), the area tapped to aim again, a 3D copy of the ball, and the kick delay timer
/// that must run out before the ball can be shot.
/// </summary>
public class ControlUI : MonoBehaviour
{
    public event Action OnClickAreaSelected;

    public GameObject clickArea;
    public GameObject _AimHandle;
    public Renderer _Ball3D;
    public UISprite _DelayFiller;

    private bool mLockInitialPosition;
    private bool mAimAndBallControl;
    private Vector3 mGhostBallScreenPosition = Vector3.zero;
    private Vector3 mAimScreenPosition = Vector3.zero;
    private float mKickDelay;
    private float mMaxKickDelay;
    private float mDelayLeft;

    /// <summary>
    /// The aim handle keeps to the ghost ball's screen position (until the player drags it).
    /// </summary>
    public bool pLockInitialPosition
    {
        get { return mLockInitialPosition; }
        set { mLockInitialPosition = value; }
    }

    /// <summary>
    /// Screen position the player aims at.
    /// </summary>
    public Vector3 pAimScreenPosition
    {
        get { return mAimScreenPosition; }
    }

    /// <summary>
    /// How far the aim handle was dragged from the ghost ball on screen.
    /// </summary>
    public Vector3 pBallToGhostBallUIPosition
    {
        get { return mAimScreenPosition - mGhostBallScreenPosition; }
    }

    /// <summary>
    /// The kick delay has run out.
    /// </summary>
    public bool pCanShoot
    {
        get { return mDelayLeft <= 0f; }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Places the aim on the ghost ball's screen position (world position given).
    /// </summary>
    public void InitGhostballScreenPosition(Vector3 inGhostBallWorldPosition)
    {
        Camera camera = Camera.main;
        mGhostBallScreenPosition = camera != null ? camera.WorldToScreenPoint(inGhostBallWorldPosition) : Vector3.zero;
        if (mLockInitialPosition)
            mAimScreenPosition = mGhostBallScreenPosition;
    }

    /// <summary>
    /// A new aim: the handle starts on the ghost ball.
    /// </summary>
    public void InitControl()
    {
        mAimScreenPosition = mGhostBallScreenPosition;
        if (clickArea != null)
            clickArea.SetActive(false);
    }

    /// <summary>
    /// The 3D ball of the control looks like the player's ball.
    /// </summary>
    public void Setup3DBall(Material[] inMaterials, Vector3 inEulerAngles)
    {
        if (_Ball3D == null)
            return;
        if (inMaterials != null)
            _Ball3D.materials = inMaterials;
        _Ball3D.transform.rotation = Quaternion.Euler(inEulerAngles);
    }

    public void SetKickDelay(float inDelay, float inMaxDelay)
    {
        mKickDelay = Mathf.Max(0f, inDelay);
        mMaxKickDelay = Mathf.Max(mKickDelay, inMaxDelay);
    }

    /// <summary>
    /// Starts the kick delay timer.
    /// </summary>
    public void SetupDelayTimer()
    {
        mDelayLeft = mKickDelay;
        UpdateDelayFiller();
    }

    public void SetAimAndBallControlState(bool inState)
    {
        mAimAndBallControl = inState;
        if (_AimHandle != null)
            _AimHandle.SetActive(inState);
    }

    /// <summary>
    /// The click area's handler.
    /// </summary>
    public void OnClickArea()
    {
        if (OnClickAreaSelected != null)
            OnClickAreaSelected();
    }

    void Update()
    {
        if (mDelayLeft > 0f)
        {
            mDelayLeft = Mathf.Max(0f, mDelayLeft - Time.deltaTime);
            UpdateDelayFiller();
        }

        // While the player holds the pointer the aim follows it.
        if (mAimAndBallControl && Input.GetMouseButton(0))
        {
            mLockInitialPosition = false;
            mAimScreenPosition = Input.mousePosition;
        }
    }

    void UpdateDelayFiller()
    {
        if (_DelayFiller != null)
            _DelayFiller.fillAmount = mMaxKickDelay > 0f ? mDelayLeft / mMaxKickDelay : 0f;
    }
}
