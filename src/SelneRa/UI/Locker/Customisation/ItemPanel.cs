/*
 * Fills a scrollable NGUI grid with selectable slots for avatar articles or outfits, reusing slot
 * objects kept under a hidden pool transform. The article path removes old slots, filters and
 * orders the articles, creates every slot at once, fills the first few right away and fills the
 * rest in a coroutine before calling the completion callback. Clicks go to OnSlotSelected, which
 * tracks previous, current and locked selections and passes the slot on through OnItemClicked or
 * OnOutfitClicked. A tutorial hook points the shirt tutorial at the second slot and selects that
 * slot when the tutorial ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using SelneRa.UI;
using SelneRa.UI.Locker;
using UnityEngine;

namespace SelneRa.UI.Locker.Customisation
{
    public class ItemPanel : MonoBehaviour
    {
        public System.Action<ItemSlot> OnOutfitClicked;
        public System.Action<ItemSlot> OnItemClicked;

        public GameObject itemSlotPrefab;
        public UIGrid _ItemTable;
        public UIScrollView _ScrollView;
        public Transform _PoolObject;
        public Anim3D _ItemsAnim;


        /// <summary>
        /// Slots at indices 0 through this value are filled at once (11 slots for 10); SetUpItems
        /// also uses it as the batch size between its waits.
        /// </summary>
        public int _InitialItemsToLoad = 10;

        /// <summary>
        /// Kept across calls; AddToItems only replaces it when given a non-null callback, so a
        /// later call without one reuses the earlier callback.
        /// </summary>
        Action OnComplete;

        /// <summary>
        /// Running counter that becomes each new slot's optionID; RemoveAllItems sets it back to
        /// zero.
        /// </summary>
        int _currentItemCount;

        Vector3 _startPosition = Vector3.zero;
        Vector3 _endPosition = Vector3.zero;
        private TweenPosition _tweenPosition;


        /// <summary>
        /// Selection bookkeeping for OnSlotSelected: the slot to deselect on the next pick, the
        /// last locked slot picked, and the last unlocked slot picked.
        /// </summary>
        ItemSlot mPrevSlot;
        ItemSlot mPreviousLockedSlot;
        ItemSlot mCurrentSlot;
        List<ItemSlot> mSlotsList = new List<ItemSlot>();
        /// <summary>
        /// Returns the previous slot, not mCurrentSlot.
        /// </summary>
        public ItemSlot pCurrentSelectedItem { get { return mPrevSlot; } }

        #region UnityFunctions

        private void Awake()
        {
            // Hides the template and the pool, so objects parented under the pool are hidden while
            // they wait for reuse.
            itemSlotPrefab.SetActive(false);
            if (_PoolObject != null) _PoolObject.gameObject.SetActive(false);
            Singleton<TutorialManager>.Instance.OnTutorialFinsihed += HandleOnTutorialFinsihed;

        }

        private void OnDestroy()
        {
            // Unsubscribes so the tutorial manager does not call into a destroyed panel.
            Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= HandleOnTutorialFinsihed;
        }

        #endregion

        public void AddToItems(AbstractArticle[] articles, string filter = "", Action onComplete = null)
        {
            RemoveAllItems();
            articles = SortItems(articles, filter);
            if (articles != null && articles.Length > 0)
            {
                for (int idx = 0; idx < articles.Length; idx++)
                {
                    AddToItems(articles[idx]);
                    // With the default of 10, indices 0 to 10 are filled here and SetUpItems
                    // starts at 11.
                    if (idx <= _InitialItemsToLoad)
                    {
                        mSlotsList[idx].SetItem(articles[idx]);
                    }
                }
            }
            gameObject.SetActive(true);
            _ScrollView.ResetPosition();
            _ItemTable.Reposition();

            if (onComplete != null) OnComplete = onComplete;
            // Stops an earlier SetUpItems that may still be filling slots from a previous list
            // before new coroutines start.
            StopAllCoroutines();
            if (Singleton<TutorialManager>.Instance != null && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialEquipItem") && !Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialEquipShirt"))
            {
                StartCoroutine(CheckForTutorials());
            }
            StartCoroutine(SetUpItems(articles));

        }

        IEnumerator CheckForTutorials()
        {
            // Waits two frames so the grid has laid out the new slots before one is used as a
            // tutorial target.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            if (Singleton<TutorialManager>.Instance != null && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialEquipItem") && !Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialEquipShirt"))
            {
                // The shirt tutorial always targets the second slot, and only if that slot holds a
                // shirt; this needs at least two slots.
                ItemSlot slot = mSlotsList[1];
                if (slot.article.slot == ArticleType.Shirt)
                {
                    Transform inShirt = slot.transform;
                    if (inShirt != null)
                    {
                        Singleton<TutorialManager>.Instance.GetTutorial("TutorialEquipShirt").target = inShirt.GetComponent<BoxCollider>();
                        yield return new WaitForEndOfFrame();
                        Singleton<TutorialManager>.Instance.StartTutorial("TutorialEquipShirt");
                    }
                }
            }
        }

        IEnumerator SetUpItems(AbstractArticle[] articles)
        {
            // If SortItems returned null, no slots exist and the loop does not run, so only the
            // callback fires.
            int current_idx = _InitialItemsToLoad + 1;
            yield return new WaitForEndOfFrame();
            while (current_idx < mSlotsList.Count)
            {
                mSlotsList[current_idx].SetItem(articles[current_idx]);
                // Yields after indices 20, 30 and so on for a batch size of 10, which spreads the
                // filling over several physics steps.
                if (current_idx % _InitialItemsToLoad == 0)
                {
                    yield return new WaitForFixedUpdate();
                }
                current_idx += 1;
            }
            if (OnComplete != null)
            {
                OnComplete();
            }
        }


        /// <summary>
        /// When the shirt tutorial ends, the second slot is handled as if it had been clicked. The
        /// click event, the UI refresh and the selection state all update for that slot.
        /// </summary>
        void HandleOnTutorialFinsihed(Tutorial obj)
        {
            if (obj.name == "TutorialEquipShirt" && _ItemTable != null)
            {
                ItemSlot slot = mSlotsList[1];
                if (slot != null)
                {
                    OnItemClicked(slot);
                    UpdateUI();
                    OnSlotSelected(slot);
                }
            }
        }

        /// <summary>
        /// Drops articles for the other gender, keeping Generic ones. The result lists the "none"
        /// article first, then the equipped article, then owned articles grouped Common, Rare,
        /// Epic, Legendary. Unowned articles come last, ordered by stadiumTierUnlock. An article
        /// whose rarity is none of these four is left out.
        /// </summary>
        AbstractArticle[] SortItems(AbstractArticle[] inArticles, string inBagID)
        {

            if (inArticles == null || inArticles.Length == 0)
            {
                CGDebug.LogException("inArticles is null or empty this could mean there are no items of type in the catalog", CGDebug.Priority.High);
                // Callers must accept null here.
                return null;
            }
            List<AbstractArticle> articleList = inArticles.ToList();
            articleList.RemoveAll(p => (p.gender.ToString() != AvatarManager.GetCurrentGender()) && (p.gender != AbstractArticle.Gender.Generic));
            
            List<AbstractArticle> finalArticles = new List<AbstractArticle>();
            // The first article whose ID contains "none" and the first one the mannequin reports
            // as equipped are pulled to the front.
            AbstractArticle noneItem = articleList.Find(p => p.ID.Contains("none"));
            AbstractArticle equipedItem = articleList.Find(p => Singleton<Mannequin>.Instance.IsEquippedItem(p));


            if (noneItem != null)
            {
                finalArticles.Add(noneItem);
                articleList.RemoveAll(e => e.ID.Equals(noneItem.ID));
            }
            if (equipedItem != null)
            {
                // Keeps the same article from being added twice when the equipped article is the
                // "none" article.
                if (noneItem == null || equipedItem.ID != noneItem.ID )
                {
                    finalArticles.Add(equipedItem);
                    articleList.RemoveAll(e => e.ID.Equals(equipedItem.ID));
                }
            }

            List<AbstractArticle> acquiredItems =
                articleList.FindAll(p => UserData.pInstance.IsItemOwned(p.ID));
            List<AbstractArticle> remainingItems = new List<AbstractArticle>();

            articleList.RemoveAll(p => UserData.pInstance.IsItemOwned(p.ID));

            finalArticles.AddRange(
                acquiredItems.FindAll(
                    p => p.itemRarity == BRADADEX.WebService.Rarity.Common));
            finalArticles.AddRange(
                acquiredItems.FindAll(
                    p => p.itemRarity == BRADADEX.WebService.Rarity.Rare));
            finalArticles.AddRange(
                acquiredItems.FindAll(
                    p => p.itemRarity == BRADADEX.WebService.Rarity.Epic));
            finalArticles.AddRange(
                acquiredItems.FindAll(
                    p => p.itemRarity == BRADADEX.WebService.Rarity.Legendary));
            remainingItems.AddRange(
                articleList.FindAll(
                    p => p.itemRarity == BRADADEX.WebService.Rarity.Common));
            remainingItems.AddRange(
                articleList.FindAll(
                    p => p.itemRarity == BRADADEX.WebService.Rarity.Rare));
            remainingItems.AddRange(
                articleList.FindAll(
                    p => p.itemRarity == BRADADEX.WebService.Rarity.Epic));
            remainingItems.AddRange(
                articleList.FindAll(
                    p => p.itemRarity == BRADADEX.WebService.Rarity.Legendary));

            // This sort by unlock tier sets the final order of unowned items, so the rarity
            // grouping above only matters between items of equal tier.
            remainingItems.Sort((x, y) => x.stadiumTierUnlock.CompareTo(y.stadiumTierUnlock));

            finalArticles.AddRange(remainingItems);
            finalArticles.RemoveAll(p => p == null);

            return finalArticles.ToArray();
        }

        IEnumerator LeaveLockerRoom()
        {
            // Waits two frames before starting the tutorial, as CheckForTutorials does.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Singleton<TutorialManager>.Instance.StartTutorial("TutorialLeaveLocker");
        }

        public void UpdateUI()
        {
            List<ItemSlot> children = new List<ItemSlot>();
            // Only children still under the grid are refreshed; pooled slots have been moved under
            // the pool.
            foreach (Transform child in _ItemTable.transform)
            {
                children.Add(child.GetComponent<ItemSlot>());
            }
            children.ForEach(delegate (ItemSlot child)
            {
                 child.UpdateUI();
            });
        }

        #region Outfit Fns

        /// <summary>
        /// Stops any article-filling coroutine first so it cannot write into the outfit slots that
        /// replace it.
        /// </summary>
        public void AddToItems(OutfitData[] outfits, bool purchasable)
        {
            StopAllCoroutines();
            RemoveAllItems();
            outfits = SortOutFitItems(outfits);
            if (outfits != null)
            {

                
                
                outfits.ToList().ForEach(delegate (OutfitData x)
                {
                    // Inactive outfits get no slot.
                    if (x.isActive)
                    {
                        AddToItems(x, purchasable);
                    }
                });

            }
            _ItemTable.Reposition();
        }

        public OutfitData[] SortOutFitItems(OutfitData[] outfitdata)
        {
            
            // LINQ ordering is stable, so equipped outfits come first, then owned ones, and the
            // incoming order holds within each group.
            var sortedByEquipted = outfitdata.OrderByDescending(x => x.HasEquiptedOutfit(Singleton<Mannequin>.Instance));

            var sortedByOwned = sortedByEquipted.ThenByDescending(x => x.isOwned);
            
            
            return sortedByOwned.ToArray();
        }

        #endregion

        /// <summary>
        /// Gets a slot object and registers it, but does not assign the article; the caller does
        /// that through SetItem, either right away or later in SetUpItems.
        /// </summary>
        public void AddToItems(AbstractArticle article)
        {
            GameObject slotObj = null;

            if (_PoolObject != null && _PoolObject.childCount > 0)
            {
                // Reuses the first pooled slot and resets its parent, position, rotation and
                // layer, because it keeps whatever it had when it was pooled.
                slotObj = _PoolObject.GetChild(0).gameObject;
                slotObj.transform.parent = _ItemTable.transform;
                slotObj.transform.localPosition = Vector3.zero;
                slotObj.transform.localRotation = Quaternion.identity;
                slotObj.layer = _ItemTable.gameObject.layer;
            }
            else
            {
                slotObj = NGUITools.AddChild(_ItemTable.gameObject, itemSlotPrefab);
            }

            // Applied on both paths so reused and new slots match the template's scale.
            slotObj.transform.localScale = itemSlotPrefab.transform.localScale;

            ItemSlot newItemSlot = slotObj.GetComponent<ItemSlot>();
            mSlotsList.Add(newItemSlot);
            newItemSlot.optionID = _currentItemCount;
            _currentItemCount++;

            // Clears the earlier handler first, because a reused slot would otherwise still select
            // the slot object it captured before.
            UIEventListener.Get(slotObj).onClick = null;
            UIEventListener.Get(slotObj).onClick += delegate (GameObject go) {

                OnSlotSelected(newItemSlot);

            };
            slotObj.SetActive(true);

        }

        /// <summary>
        /// Does the same as the article overload, but it sets the outfit right away and restarts a
        /// reused slot's Anim3D default animation.
        /// </summary>
        public void AddToItems(OutfitData outfit, bool purchasable)
        {
            GameObject slotObj = null;

            if (_PoolObject != null && _PoolObject.childCount > 0)
            {
                slotObj = _PoolObject.GetChild(0).gameObject;
                slotObj.transform.parent = _ItemTable.transform;
                slotObj.transform.localPosition = Vector3.zero;
                slotObj.transform.localRotation = Quaternion.identity;
                slotObj.layer = _ItemTable.gameObject.layer;
                Anim3D anim = slotObj.GetComponent<Anim3D>();
                if (anim != null)
                {
                    anim.PlayDefaultAnim();
                }
            }
            else
            {
                slotObj = NGUITools.AddChild(_ItemTable.gameObject, itemSlotPrefab);
            }
                
            slotObj.transform.localScale = itemSlotPrefab.transform.localScale;

            slotObj.SetActive(true);

            ItemSlot newItemSlot = slotObj.GetComponent<ItemSlot>();
            newItemSlot.SetOutfit(outfit, purchasable);
            mSlotsList.Add(newItemSlot);
            newItemSlot.optionID = _currentItemCount;
            _currentItemCount++;

            UIEventListener.Get(slotObj).onClick = null;
            UIEventListener.Get(slotObj).onClick += delegate (GameObject go) {

                OnSlotSelected(newItemSlot);

            };

        }

        public void SelectItemWithID(string id)
        {
            ItemSlot slot = GetItemWithID(id);
            if (slot != null) OnSlotSelected(slot);
        }

        public ItemSlot GetItemWithID(string id)
        {
            // Returns the first slot whose keyID matches, or null; SelectItemWithID then does
            // nothing.
            return mSlotsList.Find(x => x.keyID == id);
        }

        void PoolObjects(GameObject inObj)
        {
            if (inObj != null && _PoolObject != null)
            {
                // With the pool deactivated in Awake, this hides the slot until AddToItems takes
                // it back.
                inObj.transform.parent = _PoolObject.transform;
                inObj.transform.localPosition = Vector3.zero;
                inObj.transform.localRotation = Quaternion.identity;
            }
        }

        public void RemoveAllItems()
        {
            // Clears the selection history so a deselect call never reaches a slot that has gone
            // back to the pool.
            mPrevSlot = null;
            mPreviousLockedSlot = null;
            mSlotsList.ForEach(delegate (ItemSlot child)
            {
                // Resets the texture flag so a reused slot will load the texture for its next
                // item.
                child._TextureLoaded = false;
                PoolObjects(child.gameObject);
            });
            mSlotsList.Clear();
            _currentItemCount = 0;
        }


        void OnSlotSelected(ItemSlot slot)
        {
            // Ignores hair picks while the mannequin is still loading hair.
            if (slot.article != null &&slot.article.slot == ArticleType.Hair &&Singleton<Mannequin>.Instance.hair.pIsLoadingHair)
            {
                return;
            }

            // On the first pick after a rebuild, the first slot counts as the previous one if it
            // is equipped; after that the previous is whatever was current. This needs at least
            // one slot.
            if (mPrevSlot == null && mSlotsList[0].IsEquipped)
            {
                mPrevSlot = mSlotsList[0];
            }
            else if (mCurrentSlot != null)
            {
                mPrevSlot = mCurrentSlot;
            }
            // A locked slot is never made current. It is kept in mPreviousLockedSlot so the next
            // pick can deselect it.
            if (!slot.Locked)
            {
                mCurrentSlot = slot;
            }
            else
            {
                mCurrentSlot = null;
            }
            if (mPrevSlot != null)
            {
                mPrevSlot.OnDeSelected(slot.Locked);
            }
            if (mPreviousLockedSlot != null)
            {
                mPreviousLockedSlot.OnDeSelected(slot.Locked);
            }

            if (slot.Locked)
            {
                mPreviousLockedSlot = slot;
            }

            slot.OnSelected();


            if (slot.isOutfit)
            {
                // Both events are invoked without a null check, so a subscriber must be attached
                // before any slot is clicked.
                OnOutfitClicked(slot);
            }
            else
            {
                OnItemClicked(slot);
            }
        }

        public void UpdatePreviousItemEquippedStatus(ItemSlot currentSlot)
        {
            // Lets the owner set the current slot from outside and deselect the previous slot as
            // not locked.
            mCurrentSlot = currentSlot;
            if (mPrevSlot != null)
            {
                mPrevSlot.OnDeSelected(false);
            }
        }

        #region Animations Functions
        /// <summary>
        /// Restarts the position tween from the start position to the end position; AnimateOut runs
        /// it the other way.
        /// </summary>
        void AnimateIn()
        {
            _tweenPosition.ResetTween();
            _tweenPosition.from = _startPosition;
            _tweenPosition.to = _endPosition;
            _tweenPosition.enabled = true;
        }

        void AnimateOut()
        {
            _tweenPosition.ResetTween();
            _tweenPosition.from = _endPosition;
            _tweenPosition.to = _startPosition;
            _tweenPosition.enabled = true;
        }

        #endregion
    }
}
