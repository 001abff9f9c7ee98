/*
 * Lets a caller poll whether something is ready, as a bool.
 */
namespace SelneRa
{
    public interface IWaitList
    {
        bool IsReady();
    }
}
