/*
 * Sends a named event as a numbered step within a named funnel.
 */
namespace SelneRa
{
    public interface IFunnelEvents
    {
        void SendFunnelEvent(string inFunnelName, string inEventName, int inStepNumber);
    }
}
