// Stand-in for the GameSparks SDK's IGameSparksTimer: the timer interface the game's
// IControlledTimer extends. Nothing in the game calls a member of it.
namespace GameSparks.Platforms
{
	public interface IGameSparksTimer
	{
	}
}
