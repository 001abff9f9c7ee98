using UnityEngine;

/// <summary>
/// The clock of slow-motion effects: deltaTime is the frame's real time, which goes on when
/// Time.timeScale slows or stops the game. BulletTime needs one in the scene.
/// </summary>
public class TimeController : MonoBehaviour
{
    public static TimeController Instance { get; private set; }

    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
