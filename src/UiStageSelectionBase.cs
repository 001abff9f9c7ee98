/*
 * Base panel for stage selection. It draws a reward bag for each tier and game mode once, stores
 * it in user data and returns it on request. Game types are first resolved through a map in which
 * OneVsThree uses OneVsOne's tier record, so those two modes share bags. Log and LogError have
 * empty bodies, so their messages go nowhere.
 */
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.XML.Bag;
using System.Collections.Generic;

public class UiStageSelectionBase : GuiPanel
{
    /// <summary>
    /// A key is replaced by its value. Types not listed resolve to themselves.
    /// </summary>
    private Dictionary<GameType, GameType> mResolveData = new Dictionary<GameType, GameType>()
    {
        { GameType.OneVsThree, GameType.OneVsOne}
    };

    protected BagDrop.Multiplayer.Drop.Bag GetBagFor(int tier, GameType gameType)
    {
        UserData.GameMode.Tier tierData = UserData.pInstance.GetTierInfoForMode(tier, GetResolvedGameType(gameType));
        if(null != tierData)
        {
            // A missing bag is drawn on demand. The same tier object is returned afterwards, so
            // its bag may still be null if the drop table had none.
            if(null == tierData._Bag)
            {
                UpdateBag(tier, gameType);
            }
            return tierData._Bag;
        }
        LogError("No tier info present for tier " + tier + " and game mode " + gameType.ToString());
        return null;
    }
    
    public void UpdateBag(int tier, GameType game_type)
    {        
        game_type = GetResolvedGameType(game_type);
        UserData.GameMode.Tier tier_info = UserData.pInstance.GetTierInfoForMode(tier, game_type);

        // A bag that has already been chosen is never replaced here. Calls after the first only
        // log.
        if (tier_info._Bag == null)
        {
            // The drop is found by the resolved game type's name and the tier, and one bag is
            // picked from it by chance.
            BagDrop.Multiplayer.Drop drop = BagManager.GetMultiplayerDrop(game_type.ToString(), tier);
            BagDrop.Multiplayer.Drop.Bag bag = drop.GetBagByChance();

            // If no bag is picked, the method returns without changing or saving the tier, so a
            // later call tries again.
            if (bag == null)
            {
                LogError("Check xml, bags missing for drop: " + drop.ToString());
                return;
            }

            tier_info.SetBag(bag);
            // User data is saved right after the bag is set, so the choice is stored.
            UserData.Save();
            Log("Chose bag " + tier_info._Bag.ID + ", for tier " + tier + " and game mode " + game_type.ToString());
        }

        else
        {
            Log("A bag is already chosen for tier " + tier + " and game mode " + game_type.ToString() + " as " + tier_info._Bag.ID);
        }
    }

    GameType GetResolvedGameType(GameType type)
    {
        GameType result = type;
        if (mResolveData.ContainsKey(type))
        {
            result = mResolveData[type];
        }
        return result;
    }

    void Log(string inMessage)
    {
    }

    void LogError(string inMessage)
    {
    }
}
