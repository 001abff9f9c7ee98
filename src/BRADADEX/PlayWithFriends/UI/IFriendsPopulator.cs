/*
 * Interface for filling friends entries, with or without a given list of remote players, and
 * repositioning the grid.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRADADEX.PlayWithFriends.UI {
    public interface IFriendsPopulator {
        void Populate();
        void Populate(List<RemotePlayerData> remotePlayers);
        void RepositionPopulationGrid(bool withDelay);
    }
}
