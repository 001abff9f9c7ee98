/// <summary>
/// The two players of a turn-based match by their number in the room: the first to join (the
/// master, who plays first) and the second.
/// </summary>
public enum EPlayerOption
{
    FirstPlayer = 1,
    SecondPlayer = 2
}
