using System;
using System.Collections.Generic;
using UnityEngine;
using SelneRa.SoccerHeroes.XML;
using SelneRa.SoccerHeroes.Gameplay.Cards;
using SelneRa.SoccerHeroes.ItemsHistory;

namespace SelneRa.SoccerHeroes.Gameplay.Bag
{
    using BagDrop = SelneRa.SoccerHeroes.XML.Bag.BagDrop;
    using ProbabilityRule = SelneRa.SoccerHeroes.XML.Bag.ProbabilityRule;
    using DeclaredBag = SelneRa.SoccerHeroes.XML.Bag.ProbabilityRule.Rule.Declaration.Bag;
    using ItemType = SelneRa.SoccerHeroes.XML.Bag.ProbabilityRule.Rule.TypeProbability.ItemType;
    using Item = SelneRa.SoccerHeroes.XML.Bag.Rewards.Item;

    /// <summary>
    /// Static access to the bag XMLs of the game's data (bag_drops, bag_rewards, bag_rules): which
    /// bag a saga level or a multiplayer tier drops, what a bag holds, and the rewards of one bag
    /// drawn by its probability rules. Each file is read the first time it is needed.
    /// </summary>
    public static class BagManager
    {
        public const string _BagDropsPath = "bag_drops";
        public const string _BagRewardsPath = "bag_rewards";
        public const string _BagRulesPath = "bag_rules";

        /// <summary>
        /// One reward drawn from a bag: Quantity of the item ID of Type.
        /// </summary>
        [Serializable]
        public class Reward
        {
            public string ID;
            public Item.Type Type;
            public int Quantity;
            public string BagID;

            public Reward()
            {
            }

            public Reward(string inID, Item.Type inType, int inQuantity, string inBagID)
            {
                ID = inID;
                Type = inType;
                Quantity = inQuantity;
                BagID = inBagID;
            }

            public override string ToString()
            {
                return "Reward ID: " + ID + " Type: " + Type + " Quantity: " + Quantity + " BagID: " + BagID;
            }
        }

        static XMLBagDrop mBagDrop;
        static XMLBagRewards mBagRewards;
        static XMLBagRules mBagRules;

        #region Data
        static BagDrop pBagDrop
        {
            get
            {
                if (mBagDrop == null)
                    mBagDrop = LoadXml<XMLBagDrop>(_BagDropsPath);
                return mBagDrop != null ? mBagDrop._Drop : null;
            }
        }

        static SelneRa.SoccerHeroes.XML.Bag.Rewards pBagRewards
        {
            get
            {
                if (mBagRewards == null)
                    mBagRewards = LoadXml<XMLBagRewards>(_BagRewardsPath);
                return mBagRewards != null ? mBagRewards._Rewards : null;
            }
        }

        static ProbabilityRule pBagRules
        {
            get
            {
                if (mBagRules == null)
                    mBagRules = LoadXml<XMLBagRules>(_BagRulesPath);
                return mBagRules != null ? mBagRules._Rules : null;
            }
        }

        static T LoadXml<T>(string inPath) where T : class
        {
            TextAsset text = ResourceManager.LoadFromResources<TextAsset>(inPath);
            if (text == null)
            {
                LogError("Bag data " + inPath + " is not in the game's data");
                return null;
            }
            return Utilities.DeserializeFromXml<T>(text.text, inPath, false);
        }

        static ProbabilityRule.Rule GetRule(string inRuleKey)
        {
            ProbabilityRule rules = pBagRules;
            return rules != null ? rules.Get(inRuleKey) : null;
        }
        #endregion

        #region Drops
        /// <summary>
        /// The bag a saga (career) level gives, null when the level gives none.
        /// </summary>
        public static string GetSagaBagFor(int inLevelNo)
        {
            BagDrop drop = pBagDrop;
            if (drop == null || drop._SagaDrop == null)
                return null;
            return drop._SagaDrop.GetBagFor(inLevelNo);
        }

        /// <summary>
        /// The bags a multiplayer game mode drops at a tier, null when the XML has none.
        /// </summary>
        public static BagDrop.Multiplayer.Drop GetMultiplayerDrop(string inGameID, int inTier)
        {
            BagDrop drop = pBagDrop;
            if (drop == null || drop._Multiplayer == null)
                return null;

            BagDrop.Multiplayer.Game game = drop._Multiplayer.GetGame(inGameID);
            if (game == null)
            {
                LogError("No multiplayer drop for game " + inGameID);
                return null;
            }

            BagDrop.Multiplayer.Drop tierDrop = game.GetDrop(inTier);
            if (tierDrop == null)
                LogError("No multiplayer drop for game " + inGameID + " at tier " + inTier);
            return tierDrop;
        }
        #endregion

        #region Bags
        /// <summary>
        /// The declaration of a bag under a rule; a default (empty) bag when it is not declared.
        /// </summary>
        public static DeclaredBag GetBag(string inRuleKey, string inBagID)
        {
            ProbabilityRule.Rule rule = GetRule(inRuleKey);
            if (rule == null || rule._Declaration == null)
                return new DeclaredBag();
            return rule._Declaration.GetBag(inBagID);
        }

        /// <summary>
        /// Every bag declared under a rule, in XML order.
        /// </summary>
        public static List<DeclaredBag> GetAllBags(string inRuleKey)
        {
            ProbabilityRule.Rule rule = GetRule(inRuleKey);
            if (rule == null || rule._Declaration == null || rule._Declaration._Bags == null)
                return new List<DeclaredBag>();
            return new List<DeclaredBag>(rule._Declaration._Bags);
        }

        /// <summary>
        /// The reward types a bag can give under a rule (guaranteed ones have probability -1).
        /// </summary>
        public static List<ItemType> GetItemTypes(string inRuleKey, string inBagID)
        {
            ProbabilityRule.Rule rule = GetRule(inRuleKey);
            if (rule == null || rule._TypeProbability == null)
                return new List<ItemType>();
            return rule._TypeProbability.GetItemTypesInBag(inBagID);
        }
        #endregion

        #region Rewards
        /// <summary>
        /// Draws the rewards of one bag: one reward for each guaranteed type, then types drawn by
        /// their probabilities until the bag holds between MinQuantity and MaxQuantity rewards. The
        /// quantity of each is drawn from its type's quantity probabilities, the item from the bag's
        /// items of that type; items whose ID is in inExcludeIds are never given, nor an avatar item
        /// the player owns or one already in this bag. A type with no item left gives nothing.
        /// </summary>
        public static List<Reward> GetRewardsFor(string inRuleKey, string inBagID, string[] inExcludeIds)
        {
            List<Reward> rewards = new List<Reward>();
            ProbabilityRule.Rule rule = GetRule(inRuleKey);
            if (rule == null || rule._TypeProbability == null)
                return rewards;

            DeclaredBag bag = rule._Declaration != null ? rule._Declaration.GetBag(inBagID) : new DeclaredBag();

            foreach (ItemType itemType in rule._TypeProbability.GetGuarantiedItemTypes(inBagID))
            {
                AddReward(rewards, inBagID, itemType, inExcludeIds);
            }

            int count = UnityEngine.Random.Range(bag.MinQuantity, Mathf.Max(bag.MinQuantity, bag.MaxQuantity) + 1);
            // Each draw may find no item left for its type, so the draws are bounded.
            int draws = count * 4;
            while (rewards.Count < count && draws-- > 0)
            {
                ItemType itemType = rule._TypeProbability.GetItemTypeByChance(inBagID);
                if (itemType != null)
                    AddReward(rewards, inBagID, itemType, inExcludeIds);
            }

            Log("Rewards for " + inRuleKey + "_" + inBagID + ":\n\t" + string.Join("\n\t", rewards.ConvertAll(r => r.ToString()).ToArray()));
            return rewards;
        }

        static bool AddReward(List<Reward> inRewards, string inBagID, ItemType inItemType, string[] inExcludeIds)
        {
            SelneRa.SoccerHeroes.XML.Bag.Rewards bagRewards = pBagRewards;
            if (bagRewards == null)
                return false;

            List<Item> items = bagRewards.GetItemsOfType(inBagID, inItemType._Type).FindAll(item =>
                (inExcludeIds == null || Array.IndexOf(inExcludeIds, item.ID) < 0) &&
                (item._Type != Item.Type.AvatarItem ||
                    (!IsAvatarItemOwned(item.ID) && inRewards.Find(r => r.ID == item.ID) == null)));

            if (items.Count == 0)
                return false;

            int quantity = inItemType.GetQuantityByChance();
            if (quantity <= 0)
                return false;

            Item chosen = items[UnityEngine.Random.Range(0, items.Count)];
            inRewards.Add(new Reward(chosen.ID, chosen._Type, quantity, inBagID));
            return true;
        }

        static bool IsAvatarItemOwned(string inID)
        {
            return UserData.pInstance != null && UserData.pInstance.GetOwnedItemCount(inID) > 0;
        }

        /// <summary>
        /// Gives the player every reward: gold (hard currency) and cash (soft currency) to the
        /// balances, energy to the energy manager, boosters to the player's booster counts, ball
        /// cards to the card counts and avatar items to the owned items; each is also put in the
        /// items history. The player data is saved once at the end.
        /// </summary>
        public static void AwardPlayersReward(List<Reward> inRewards)
        {
            if (inRewards == null || inRewards.Count == 0 || UserData.pInstance == null)
                return;

            int gold = 0;
            int cash = 0;

            foreach (Reward reward in inRewards)
            {
                switch (reward.Type)
                {
                    case Item.Type.Gold:
                        gold += reward.Quantity;
                        CGItemsHistoryManager.AddItem(CGItemsHistoryManager._GoldID, reward.ID, reward.Quantity);
                        break;

                    case Item.Type.Cash:
                        cash += reward.Quantity;
                        CGItemsHistoryManager.AddItem(CGItemsHistoryManager._CashID, reward.ID, reward.Quantity);
                        break;

                    case Item.Type.Energy:
                        UserData.pInstance.AddCurrency(CurrencyType.Energy, reward.Quantity);
                        CGItemsHistoryManager.AddItem(CGItemsHistoryManager._EnergyID, reward.ID, reward.Quantity);
                        break;

                    case Item.Type.Booster:
                        // Booster counts are kept under the booster's (PowerupType) name.
                        UserData.AddData(reward.ID, UserData.GetInt(reward.ID, 0) + reward.Quantity);
                        CGItemsHistoryManager.AddItem(CGItemsHistoryManager._BoostersID, reward.ID, reward.Quantity);
                        break;

                    case Item.Type.BallCard:
                        // The card manager records the cards in the items history itself.
                        CardManager.AddQuanitityForItem(reward.ID, reward.Quantity);
                        break;

                    case Item.Type.AvatarItem:
                        UserData.pInstance.AddToOwnedItems(reward.ID, 1, false);
                        CGItemsHistoryManager.AddItem(CGItemsHistoryManager._AvatarItemsID, reward.ID, 1);
                        break;
                }
            }

            if ((gold > 0 || cash > 0) && UserData.pPlayer != null)
            {
                UserData.pInstance.UpdateCurrency(UserData.pPlayer.softCurrency + cash, UserData.pPlayer.hardCurrency + gold, UserData.pPlayer.vipPoints);
            }

            UserData.Save();
        }
        #endregion

        #region Log
        static void Log(string inMessage)
        {
            if (CGDebug.CanLog(CGDebug.Mask.Gameplay))
                Debug.Log("BagManager: " + inMessage);
        }

        static void LogError(string inMessage)
        {
            if (CGDebug.CanLog(CGDebug.Mask.Gameplay))
                Debug.LogError("BagManager: " + inMessage);
        }
        #endregion
    }
}
