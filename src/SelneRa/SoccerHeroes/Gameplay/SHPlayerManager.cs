/*
 * Chooses the player type for each network instance through the base manager's setup:
 * KOTournamentPlayer for humans and KOTournamentBotPlayer for bots.
 */
using UnityEngine;

namespace SelneRa.SoccerHeroes.Gameplay
{
    public class SHPlayerManager : SelneRa.Gameplay.PlayerManager
    {
        protected override void OnInstantiate(GameObject playerGO, int viewID, bool isBot)
        {
            if (isBot == false)
            {
                InitialiseNetworkInstanceAs<KOTournamentPlayer>(playerGO, isBot);
            }
            else
            {
                InitialiseNetworkInstanceAs<KOTournamentBotPlayer>(playerGO, isBot);
            }
        }
    }
}
