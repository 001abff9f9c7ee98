/*
 * Adds turn limits, round and per-turn durations with elapsed and remaining time, who holds the
 * turn, completion flags and a move-sending call on top of the game-manager and turn-callback
 * contracts.
 */
namespace SelneRa.Gameplay.TurnBased
{
    public interface ITurnManager : IGameManager, ITurnBasedCallbacks
    {
        int MaxTurns { get; set; }
        int Turn { get; }
        float RoundDuration { get; set; }
        float EachTurnDuration { get; set; }
        float ElapsedTimeInRound { get; }
        float ElapsedTimeInPlayerTurn { get; }
        float RemainingSecondsInPlayerTurn { get; }
        bool IsCompletedByAll { get; }
        bool IsFinishedByMe { get; }
        bool IsMasterClient { get; }
        Player CurrentPlayerInTurn { get; set; }
        bool IsLocalPlayerTurn { get; set; }

        void StartTurn();
        void OnAllPlayersCompletedMaxTurns();
        void SendMove(object move, bool finished);
    }
}
