using System.Collections.Generic;

namespace SelneRa.Networking
{
    /// <summary>
    /// A CGNetworkPlayer read from a Photon player, and the conversions between the game's
    /// property dictionaries and Photon's property tables.
    /// </summary>
    public class CGPhotonNetworkPlayer : CGNetworkPlayer
    {
        public CGPhotonNetworkPlayer(PhotonPlayer player)
            : base(player != null ? player.ID : -1, player != null ? player.NickName : string.Empty, player != null && player.IsLocal)
        {
            PhotonPlayer = player;
        }

        public PhotonPlayer PhotonPlayer { get; private set; }

        /// <summary>
        /// The game's properties as a Photon property table (empty for null).
        /// </summary>
        public static ExitGames.Client.Photon.Hashtable GetPhotonHash(Dictionary<string, object> properties)
        {
            ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
            if (properties != null)
            {
                foreach (KeyValuePair<string, object> entry in properties)
                {
                    hash[entry.Key] = entry.Value;
                }
            }
            return hash;
        }

        /// <summary>
        /// A Photon property table as a plain System.Collections.Hashtable (empty for null).
        /// </summary>
        public static System.Collections.Hashtable GetSystemHash(ExitGames.Client.Photon.Hashtable properties)
        {
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            if (properties != null)
            {
                foreach (KeyValuePair<object, object> entry in properties)
                {
                    hash[entry.Key] = entry.Value;
                }
            }
            return hash;
        }
    }
}
