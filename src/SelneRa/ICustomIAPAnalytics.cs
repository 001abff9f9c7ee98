/*
 * Reports a conversion event with named long values and its location.
 */
using System.Collections.Generic;

namespace SelneRa
{
    public interface ICustomIAPAnalytics
    {
        void ConvertingEvent(IDictionary<string, long> inValues, string inConvertingLocation);
    }
}
