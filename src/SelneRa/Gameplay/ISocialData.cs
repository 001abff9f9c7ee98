/*
 * Exposes a string-to-string map of linked user IDs.
 */
using System.Collections.Generic;

namespace SelneRa.Gameplay
{
    public interface ISocialData
    {
        Dictionary<string, string> LinkedUserID { get; }
    }
}
