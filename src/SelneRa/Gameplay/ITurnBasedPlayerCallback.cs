/*
 * Notifies a player that a turn began, passing the turn number.
 */
namespace SelneRa.Gameplay
{
    public interface ITurnBasedPlayerCallback
    {
        void TurnBegan(int turn);
    }
}
