using UnityEngine;

/// <summary>
/// The feedback after a shot: the goal or miss message, and where the score particle of the last
/// goal was shown (the multiplayer feedback places its own there).
/// </summary>
public class ShotFeedbackPanel : MonoBehaviour
{
    public GameObject _GoalFeedback;
    public GameObject _MissFeedback;

    private static Vector3 mParticlePosition = Vector3.zero;
    private static int mParticleMultiplier;

    public static Vector3 pParticlePosition
    {
        get { return mParticlePosition; }
    }

    public static int pParticleMultiplier
    {
        get { return mParticleMultiplier; }
    }

    /// <summary>
    /// The score of a goal rises where the ball went in, with the multiplier it scored with.
    /// </summary>
    public static void ShowScoreParticleAtPosition(Vector3 inPosition, int inMultiplier)
    {
        mParticlePosition = inPosition;
        mParticleMultiplier = inMultiplier;
    }

    public void HandleOnGoal()
    {
        ShowFeedback(true);
    }

    public void HandleOnMiss()
    {
        ShowFeedback(false);
    }

    void ShowFeedback(bool inGoal)
    {
        if (_GoalFeedback != null)
            _GoalFeedback.SetActive(inGoal);
        if (_MissFeedback != null)
            _MissFeedback.SetActive(!inGoal);
    }
}
