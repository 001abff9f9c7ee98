/*
 * Sets user properties on an analytics backend from a key-value map.
 */
using System.Collections.Generic;

namespace SelneRa
{
    public interface ICustomUserAnalytics
    {
        void SetUserProperties(IDictionary<string, object> inValues);
    }
}
