/// <summary>
/// Player states: Idle (0), Run, and the kinds of shot or header move.
/// </summary>
public enum PlayerState
{
    Idle,
    Run,
    Bicycle_Kick,
    Volley,
    Header,
    Low_Volley,
    High_Volley,
    Scissor_Kick
}
