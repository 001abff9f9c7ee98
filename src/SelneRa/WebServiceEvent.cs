/*
 * Web service call states: none, progress, complete or error, with NONE as 0.
 */
namespace SelneRa
{
    public enum WebServiceEvent
    {
        NONE,
        PROGRESS,
        COMPLETE,
        ERROR
    }
}
