/// <summary>
/// Directions a reaction can take, with NONE as the zero default.
/// </summary>
public enum ReactDirection
{
    NONE,
    UP,
    LEFT,
    RIGHT,
    FORWARD
}
