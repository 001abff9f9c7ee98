/*
 * Sends a player profile event built from a key-value map.
 */
using System.Collections.Generic;

namespace SelneRa
{
    public interface IPlayerAnalytics
    {
        void SendPlayerProfileEvent(IDictionary<string, object> inValues);
    }
}
