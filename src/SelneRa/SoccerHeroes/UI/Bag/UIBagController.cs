/*
 * A scene singleton, stored in mInstance by Start, that shows the bag-opening rewards panel and
 * chains a queue of bags. The public static entry points build a "ruleKey_bagID" key and pass it
 * through ProtectedShowBagFor to ShowOpenBagPanel, or hand over a ready BagRewardsInfo.
 * ShowOpenBagPanel loads the panel prefab asynchronously with that object as user data.
 * OnOpenBagPanelLoaded then creates the panel once, fills its rewards and subscribes to its close
 * event. mOpenBag and mIsBagShowing together refuse a second panel while one is loading or open;
 * HandleOnBagScreenClosed clears them and starts CheckForNextBagToOpen, which drops the head of
 * mBags and shows the next.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using System.Collections;
using static SelneRa.SoccerHeroes.XML.Bag.Rewards;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;

namespace SelneRa.SoccerHeroes.UI.Bag
{
    public class UIBagController : MonoBehaviour
    {

        #region declarations

        UiRewardsBagScreen mOpenBag;

        bool mIsBagShowing = false;

        /// <summary>
        /// Carries a reward list that is already decided, together with its bag ID, so the panel
        /// can show it without a BagManager lookup; OnOpenBagPanelLoaded tells it apart from a key
        /// string by its exact runtime type.
        /// </summary>
        [Serializable]
        public class BagRewardsInfo
        {
            public string ID;
            public List<BagManager.Reward> _Rewards;

            public BagRewardsInfo()
            {

            }

            public BagRewardsInfo(string Id, List<BagManager.Reward> inRewards)
            {
                ID = Id;
                // Copies the list, so later changes to the caller's list don't reach the panel; a
                // null inRewards throws here.
                _Rewards = new List<BagManager.Reward>(inRewards);
            }
        }

        /// <summary>
        /// Filled only by OnTextureInfoLoaded; until then it is empty and every texture or material
        /// lookup falls back.
        /// </summary>
        List<BagTextureInfo.TextureInfo> mBagTextureInfo = new List<BagTextureInfo.TextureInfo>();

        public static bool pIsBagShowing
        {
            // The only static member that tolerates Start not having run yet; it reports false
            // while there is no instance.
            get { return mInstance != null && mInstance.mIsBagShowing; }
        }

        public static int pQueueOfBagsLength
        {
            get
            {
                // Reports 0 both before any queue is set and after CheckForNextBagToOpen has
                // emptied and nulled it.
                int length = 0;
                if (mInstance.mBags != null)
                {
                    length = mInstance.mBags.Count;
                }
                return length;
            }
        }

        /// <summary>
        /// Holds the caller's list itself, not a copy; its first entry is the bag currently shown,
        /// and CheckForNextBagToOpen removes entries from it.
        /// </summary>
        List<QueueOfBags> mBags;

        int mCurrentBagIndex;

        /// <summary>
        /// Counts only panel loads started from a rule/bag key; shows from a reward list are not
        /// counted.
        /// </summary>
        int mNumberOfBagsShown;

        #endregion

        #region Protected Methods

        private void OnTextureInfoLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
                // If the object is not a bundle or lacks a "BagTextureInfo" asset, the exception
                // is caught before the assignment, so the previous list stays.
                try
                {
                    AssetBundle assetBundle = inObject as AssetBundle;
                    BagTextureInfo bagTextureInfo = assetBundle.LoadAsset<BagTextureInfo>("BagTextureInfo");
                    mBagTextureInfo = bagTextureInfo._BagTextureInfo;
                }
                catch (Exception)
                {

                }
            }
            else if (inEvent == ResourceEvent.ERROR)
            {
            }
        }

        public static void ShowSagaBagForLeve(int inLevel)
        {
            ProtectedShowSagaBagForLevel(inLevel);
        }

        public static void ShowTierBagForMode(int tier, GameType gameType)
        {
            ProtectedShowTierBag(tier, gameType);
        }

        public static void ShowBagFor(string rule_key, string inBag, string inCollect_Type, int inAmount = 0)
        {
            // The key is built from the rule key and bag ID only, e.g. ("Normal", "Gold") becomes
            // "Normal_Gold".
            ProtectedShowBagFor(GetFormattedKey(rule_key, inBag));
        }

        public static void ShowBags(List<QueueOfBags> inBags, string inCollect_Type)
        {
            // Requires at least one entry, since index 0 is read right away; the list replaces any
            // earlier queue.
            mInstance.mBags = inBags;
            mInstance.mCurrentBagIndex = 0;

            ProtectedShowBagFor(GetFormattedKey(mInstance.mBags[mInstance.mCurrentBagIndex]._RuleKey, mInstance.mBags[mInstance.mCurrentBagIndex]._BagID));
        }

        public static void LoadAndShowBagForRewards(string rule_key, string inBagID, List<BagManager.Reward> inRewards)
        {
            BagRewardsInfo bagInfo = new BagRewardsInfo(inBagID, inRewards);
            ShowOpenBagPanel(bagInfo);
        }

        public static Texture GetBagTextureFor(string id)
        {
            Texture texture = null;
            // Find returns the first entry with a matching ID; an unknown ID and an entry without
            // a texture both lead to the fallback below, so callers never get null.
            BagTextureInfo.TextureInfo textureInfo = mInstance.mBagTextureInfo.Find(b => b.ID == id);
            if (textureInfo != null)
            {
                texture = textureInfo._BagTexture;
            }

            if (texture == null)
            {
                texture = new Texture();
            }

            return texture;
        }

        public static Material Get3DBagMaterialFor(string id)
        {
            Material material = null;
            BagTextureInfo.TextureInfo textureInfo = mInstance.mBagTextureInfo.Find(b => b.ID == id);
            if (textureInfo != null)
            {
                material = textureInfo._BagMaterial;
            }

            if (material == null)
            {
                // The fallback is a new material on the built-in "Diffuse" shader, created anew on
                // every miss.
                material = new Material(Shader.Find("Diffuse"));
            }

            return material;
        }

        public static Material GetSaga3DBagMaterialFor(string id)
        {
            Material material = null;
            // Same lookup as Get3DBagMaterialFor, but reads the saga material field.
            BagTextureInfo.TextureInfo textureInfo = mInstance.mBagTextureInfo.Find(b => b.ID == id);
            if (textureInfo != null)
            {
                material = textureInfo._SagaBagMaterial;
            }

            if (material == null)
            {
                material = new Material(Shader.Find("Diffuse"));
            }

            return material;
        }

        private void Start()
        {
            // Every static entry point except pIsBagShowing goes through this reference, so they
            // can only be used once Start has run.
            mInstance = this;
        }

        static void HandleOnBagScreenClosed(string inBag)
        {
            // Clearing both guards here is what lets the next ShowOpenBagPanel call through.
            mInstance.mOpenBag = null;
            mInstance.mIsBagShowing = false;

            mInstance.StartCoroutine(mInstance.CheckForNextBagToOpen());

            // Unsubscribing makes the handler run once per panel; OnOpenBagPanelLoaded subscribes
            // again for the next one.
            UiRewardsBagScreen.OnOpenBagPanelClosed -= HandleOnBagScreenClosed;
        }

        static void ShowOpenBagPanel(string inKey)
        {
            // A request made while a panel is loading or open is dropped, not queued; only mBags
            // provides queueing.
            if (mInstance.mOpenBag == null && !mInstance.mIsBagShowing)
            {
                UiLoadingCursor.Show(true);
                // Set before the asynchronous load, so a second request made in the meantime is
                // refused.
                mInstance.mIsBagShowing = true;
                // The key travels as user data and comes back as inData in OnOpenBagPanelLoaded.
                ResourceManager.Load("uiopenbag/Panel - BagTap", OnOpenBagPanelLoaded, ResourceManager.ResourceType.Object, inKey);

                mInstance.mNumberOfBagsShown++;
            }
        }

        static void ShowOpenBagPanel(BagRewardsInfo inRewardInfo)
        {
            if (mInstance.mOpenBag == null && !mInstance.mIsBagShowing)
            {
                UiLoadingCursor.Show(true);
                mInstance.mIsBagShowing = true;
                ResourceManager.Load("uiopenbag/Panel - BagTap", OnOpenBagPanelLoaded, ResourceManager.ResourceType.Object, inRewardInfo);
            }
        }

        private static void OnOpenBagPanelLoaded(ResourceEvent inEvent, string inUrl, System.Object inObject, System.Object inData)
        {
            if (inEvent.Equals(ResourceEvent.COMPLETE))
            {
                // The panel is created once and reused while mOpenBag is set.
                if (mInstance.mOpenBag == null)
                {
                    mInstance.mOpenBag = Utilities.Instantiate<UiRewardsBagScreen>(inObject, "Panel - BagTap", Singleton<GuiManager>.Instance.
                        _Root.transform);
                }

                List<BagManager.Reward> inRewards = new List<BagManager.Reward>();

                if (inData.GetType() == typeof(string))
                {
                    string inKey = inData.ToString();
                    // Splitting reverses GetFormattedKey: "Normal_Gold" gives ["Normal", "Gold"],
                    // so neither part may contain '_' if bagID[0] and bagID[1] are to be the rule
                    // and the bag.
                    string[] bagID = inKey.Split('_');
                    // Energy rewards are left out until the player has the medal count needed for
                    // Career mode; at or above that count nothing is excluded.
                    string[] exludes = UserData.pInstance.TotalMedals >= MedalSystemManager.GetRequiredQuantityToUnlockGameMode("Career") ? new string[] { } : new string[] { "ENERGY" };

                    inRewards = BagManager.GetRewardsFor(bagID[0], bagID[1], exludes);

                    mInstance.mOpenBag.UpdateRewardsListForBag(inRewards, bagID[1]);
                }
                else if (inData.GetType() == typeof(BagRewardsInfo))
                {
                    BagRewardsInfo info = (BagRewardsInfo)inData;

                    mInstance.mOpenBag.UpdateRewardsListForBag(info._Rewards, info.ID);
                }

                mInstance.mOpenBag.ShowBagScreen();
                // Subscribed after showing and removed again in HandleOnBagScreenClosed.
                UiRewardsBagScreen.OnOpenBagPanelClosed += HandleOnBagScreenClosed;
            }
            else if (inEvent == ResourceEvent.ERROR)
            {
                UiLoadingCursor.Show(false);
                // Resetting the flag after a failed load lets later requests try again.
                mInstance.mIsBagShowing = false;
            }
        }

        protected static void ProtectedShowBagFor(string inKey)
        {
            if (mInstance.mOpenBag == null)
            {
                ShowOpenBagPanel(inKey);
            }
        }

        protected static void ProtectedShowSagaBagForLevel(int inLevel)
        {
            // Levels of zero or below show nothing.
            if (inLevel > 0)
            {
                var bag = BagManager.GetSagaBagFor(inLevel);
                // The saga bag is resolved to its bag data under the "Normal" rule, and that
                // data's ID builds the key.
                var bagData = BagManager.GetBag("Normal", bag);
                string str = GetFormattedKey("Normal", bagData.ID);
                ProtectedShowBagFor(str);
            }
        }

        protected static void ProtectedShowTierBag(int inTier, GameType gameType)
        {
            ProtectedShowBagFor(GetFormattedKey("Normal", UserData.pInstance.GetTierBagForMode(inTier, gameType).ID));
        }

        static string GetFormattedKey(string inRuleKey, string inBagID)
        {
            return inRuleKey + "_" + inBagID;
        }

        IEnumerator CheckForNextBagToOpen()
        {
            // The next bag opens only after two frames have ended following the close.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            if (mInstance.mBags != null && mInstance.mBags.Count > 0)
            {
                // The head is the bag just closed, so removing it exposes the next one.
                mInstance.mBags.RemoveAt(0);

                if (mInstance.mBags.Count > 0)
                {
                    ProtectedShowBagFor(GetFormattedKey(mInstance.mBags[0]._RuleKey, mInstance.mBags[0]._BagID));
                }
                else
                {
                    // Nulling the emptied queue makes pQueueOfBagsLength report 0 and stops
                    // further chaining.
                    mInstance.mBags = null;
                }
            }
        }

        public static int GetNumberOfBagsOpened()
        {
            return mInstance.mNumberOfBagsShown;
        }

        #endregion

        static UIBagController mInstance;
    }
}
