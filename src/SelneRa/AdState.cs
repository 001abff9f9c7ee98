/*
 * Ad lifecycle states, plus the handler signature through which a sender reports one of them.
 */
namespace SelneRa
{
    public enum AdState
    {
        AdLoaded,
        AdFailedToLoad,
        AdCloseAborted,
        AdCloseFinish,
        ReachedMaxLimit,
        NotEnabled
    }

    public delegate void AdStateHandler(object inSender, AdState inState);
}
