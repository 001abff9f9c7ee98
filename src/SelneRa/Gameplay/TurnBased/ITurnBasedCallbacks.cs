namespace SelneRa.Gameplay.TurnBased
{
    /// <summary>
    /// Marks a turn manager that receives the turn callbacks of a turn-based match (see
    /// ITurnManager and CGPhotonTurnManager, which declare them).
    /// </summary>
    public interface ITurnBasedCallbacks
    {
    }
}
