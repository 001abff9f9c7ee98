/*
 * Extends IGameSparksTimer with an Update call that receives a tick count from its caller.
 */
namespace GameSparks.Platforms
{
    public interface IControlledTimer : IGameSparksTimer
    {
        void Update(long ticks);
    }
}
