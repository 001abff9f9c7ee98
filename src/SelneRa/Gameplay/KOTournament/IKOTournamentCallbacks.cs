namespace SelneRa.Gameplay.KOTournament
{
    /// <summary>
    /// Marks a knock-out tournament manager that receives the tournament callbacks (see
    /// IKOTournamentManager).
    /// </summary>
    public interface IKOTournamentCallbacks
    {
    }
}
