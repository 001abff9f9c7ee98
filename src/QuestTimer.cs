using System;

/// <summary>
/// The clock of a match: started by the first kick (pStartTimer), it tells the listeners of the
/// seconds left of a timed career round (OnTimerUpdate: seconds left, seconds just added or taken,
/// whether they were collected, whether the low-time warning applies) and when they have run out.
/// QuestManager drives it.
/// </summary>
public static class QuestTimer
{
    public static event Action OnTimerStarted;
    public static event Action OnTimerFinished;
    public static event Action<float, int, bool, bool> OnTimerUpdate;

    private static bool mStartTimer;
    private static float mTimeLeft;
    private static bool mFinished;

    /// <summary>
    /// Set by the first kick of a match; OnTimerStarted is raised when it goes from off to on with
    /// time on the clock (a timed round; a round of kicks has none), in a blitz, whose clock the
    /// match keeps, or in a real-time match, which its tournament times.
    /// </summary>
    public static bool pStartTimer
    {
        get
        {
            return mStartTimer;
        }
        set
        {
            bool started = value && !mStartTimer && (mTimeLeft > 0f || StageManager.CurrentMatchType == MatchData.Type.Blitz || StageManager.CurrentMatchType == MatchData.Type.RealTimeMultiplayer);
            mStartTimer = value;
            if (started && OnTimerStarted != null)
            {
                OnTimerStarted();
            }
        }
    }

    public static float pTimeLeft
    {
        get { return mTimeLeft; }
    }

    public static bool pIsFinished
    {
        get { return mFinished; }
    }

    /// <summary>
    /// Stops the clock and sets it to inSeconds for the next round.
    /// </summary>
    public static void Reset(float inSeconds)
    {
        mStartTimer = false;
        mFinished = false;
        mTimeLeft = Math.Max(0f, inSeconds);
    }

    /// <summary>
    /// Runs the clock down by inDeltaTime while it is started; raises OnTimerFinished once when it
    /// reaches zero.
    /// </summary>
    public static void Tick(float inDeltaTime)
    {
        if (!mStartTimer || mFinished)
            return;

        mTimeLeft = Math.Max(0f, mTimeLeft - inDeltaTime);
        RaiseUpdate(0, false);

        if (mTimeLeft <= 0f)
        {
            mFinished = true;
            if (OnTimerFinished != null)
            {
                OnTimerFinished();
            }
        }
    }

    /// <summary>
    /// Adds inSeconds (negative takes them away, never below zero). Time added after the clock ran
    /// out lets it run again.
    /// </summary>
    public static void AddTime(int inSeconds, bool inCollected)
    {
        mTimeLeft = Math.Max(0f, mTimeLeft + inSeconds);
        if (mTimeLeft > 0f)
        {
            mFinished = false;
        }
        RaiseUpdate(inSeconds, inCollected);
    }

    static void RaiseUpdate(int inValue, bool inCollected)
    {
        if (OnTimerUpdate != null)
        {
            OnTimerUpdate(mTimeLeft, inValue, inCollected, true);
        }
    }
}
