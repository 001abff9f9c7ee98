/*
 * Signature for listeners receiving the changed room properties, keyed by name.
 */
using System.Collections.Generic;

namespace SelneRa.Networking
{
    public delegate void OnRoomPropertiesUpdated(Dictionary<string, object> updatedProperties);
}
