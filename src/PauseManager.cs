using UnityEngine;

/// <summary>
/// Manager for pausing and unpausing the game.
/// </summary>
public class PauseManager : Singleton<PauseManager>
{
    /// <summary>
    /// Nesting counter: each Pause must be matched by an Unpause before time resumes. It never goes
    /// below zero.
    /// </summary>
    private int pauseCallCount;

    // Backup the time scale when pausing so we can restore it later.
    private float previousTimeScale = 1.0f;

    #region MonoBehaviour
    void Awake()
    {
        RegisterSingleton(this);
    }
    #endregion


    public static int PauseCallCount
    {
        get { return Instance.pauseCallCount; }
        private set
        {
            int i = value;

            // The value is clamped, so extra Unpause calls cannot push the count negative.
            Instance.pauseCallCount = Mathf.Max(0, i);

            // If we've just become unpaused, restore the previous time scale.
            if (PauseCallCount == 0)
            {
                // The backed-up scale is restored only on the move to zero, so nested pauses keep
                // time stopped.
                Time.timeScale = Instance.previousTimeScale;
            }
        }
    }


    public static void Pause()
    {
        // If we're about the pause the game, backup the current time scale so we can restore it later.
        if (PauseCallCount == 0)
        {
            // The scale is saved only on the first pause, so a nested pause cannot save 0 as the
            // value to restore.
            Instance.previousTimeScale = Time.timeScale;
        }

        PauseCallCount++;
        Time.timeScale = 0f;
    }

    public static void Unpause()
    {
        PauseCallCount--;
    }

    public static void Resume()
    {
        // Drops every nested pause at once and restores the saved time scale.
        PauseCallCount = 0;
    }
}
