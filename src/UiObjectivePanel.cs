using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The objectives shown before a career round's first kick. It closes by itself after
/// _ShowDuration seconds (or when tapped) and tells the scene through OnObjectiveUIClosed, which
/// lets the player start the approach.
/// </summary>
public class UiObjectivePanel : MonoBehaviour
{
    public static event Action OnObjectiveUIClosed;

    public float _ShowDuration = 2.5f;

    private Coroutine mCloseRoutine;
    private bool mShown;

    public bool pIsShown
    {
        get { return mShown; }
    }

    public void Show()
    {
        Show(false);
    }

    /// <summary>
    /// Shows the panel; inStayOpen keeps it until it is closed by a tap.
    /// </summary>
    public void Show(bool inStayOpen)
    {
        mShown = true;
        gameObject.SetActive(true);
        if (mCloseRoutine != null)
        {
            StopCoroutine(mCloseRoutine);
            mCloseRoutine = null;
        }
        if (!inStayOpen)
            mCloseRoutine = StartCoroutine(CloseAfter(_ShowDuration));
    }

    IEnumerator CloseAfter(float inSeconds)
    {
        yield return new WaitForSecondsRealtime(inSeconds);
        mCloseRoutine = null;
        Close();
    }

    /// <summary>
    /// Closes the panel (the tap handler) and raises OnObjectiveUIClosed.
    /// </summary>
    public void Close()
    {
        if (!mShown)
            return;

        mShown = false;
        if (mCloseRoutine != null)
        {
            StopCoroutine(mCloseRoutine);
            mCloseRoutine = null;
        }
        gameObject.SetActive(false);

        if (OnObjectiveUIClosed != null)
            OnObjectiveUIClosed();
    }
}
