using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The countdown shown before the kicks of a timed match ("3, 2, 1") and the "time's up" shown
/// when the clock runs out. It counts in real time, so bullet time does not slow it.
/// </summary>
public class CountDown : MonoBehaviour
{
    public event Action OnCountDownStart;
    public event Action OnCountDownDone;
    public event Action OnTimesUpDone;

    public int _Seconds = 3;
    public float _TimesUpDuration = 1.5f;
    public UILabel _Label;
    public GameObject _TimesUp;
    public string _TimesUpText = "times_up";

    private bool mCountingDown;
    private Coroutine mRoutine;

    public bool IsCountingDown()
    {
        return mCountingDown;
    }

    public void ShowCountDown()
    {
        Show();
        mRoutine = StartCoroutine(DoCountDown());
    }

    public void ShowTimesUp()
    {
        Show();
        mRoutine = StartCoroutine(DoTimesUp());
    }

    /// <summary>
    /// Stops what is shown; the events of a countdown stopped this way are not raised.
    /// </summary>
    public void Hide(bool inInstant)
    {
        if (mRoutine != null)
        {
            StopCoroutine(mRoutine);
            mRoutine = null;
        }
        mCountingDown = false;
        if (_TimesUp != null)
            _TimesUp.SetActive(false);
        gameObject.SetActive(false);
    }

    void Show()
    {
        if (mRoutine != null)
        {
            StopCoroutine(mRoutine);
            mRoutine = null;
        }
        gameObject.SetActive(true);
    }

    IEnumerator DoCountDown()
    {
        mCountingDown = true;
        if (OnCountDownStart != null)
            OnCountDownStart();

        for (int second = _Seconds; second > 0; second--)
        {
            if (_Label != null)
                _Label.text = second.ToString();
            yield return new WaitForSecondsRealtime(1f);
        }

        mCountingDown = false;
        mRoutine = null;
        if (_Label != null)
            _Label.text = string.Empty;
        gameObject.SetActive(false);

        if (OnCountDownDone != null)
            OnCountDownDone();
    }

    IEnumerator DoTimesUp()
    {
        if (_TimesUp != null)
            _TimesUp.SetActive(true);
        if (_Label != null)
            _Label.text = Localization.Get(_TimesUpText);

        yield return new WaitForSecondsRealtime(_TimesUpDuration);

        mRoutine = null;
        if (_TimesUp != null)
            _TimesUp.SetActive(false);
        if (_Label != null)
            _Label.text = string.Empty;
        gameObject.SetActive(false);

        if (OnTimesUpDone != null)
            OnTimesUpDone();
    }
}
