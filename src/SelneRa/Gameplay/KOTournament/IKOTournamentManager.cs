/*
 * Contract for a knockout-tournament game manager: join with arena settings and get notified on
 * joining and leaving, on top of game-manager and tournament callbacks.
 */
namespace SelneRa.Gameplay.KOTournament 
{
    public interface IKOTournamentManager : IGameManager, IKOTournamentCallbacks
    {
        void JoinTournament(CGMatchArenaSettings settings);
        void OnJoiningTournament();
        void OnLeavingTournament();
    }
}
