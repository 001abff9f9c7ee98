/*
 * Drops room property batches of two or more keys that are at least as large as the room's whole
 * set, such as 3 of 3; batches like 1 of 3 or 2 of 3 reach the base turn manager.
 */
using ExitGames.Client.Photon;

public class BradadexPunTurnManager : PunTurnManager
{
    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        if ((propertiesThatChanged.Count > 1) && (propertiesThatChanged.Count >= PhotonNetwork.room.CustomProperties.Count))
        { 
            return;
        }

        base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);
    }
}
