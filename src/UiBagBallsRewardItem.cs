using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.Gameplay.Cards;
using SelneRa.SoccerHeroes.UI.Bag;
using UnityEngine;
using SelneRa;
using XML = SelneRa.SoccerHeroes.XML;

// ReSharper disable once CheckNamespace
public class UiBagBallsRewardItem : UIBagRewardItem {

    /// <summary>
    /// Title label to display the type of item to be unlocked/unlocked.
    /// </summary>
    public UILabel _Title;

    /// <summary>
    /// Title label to display the item name.
    /// </summary>
    public UILabel _ItemName;

    /// <summary>
    /// Texture to display the item icon.
    /// </summary>
    public UITexture _ItemTexture;

    /// <summary>
    /// Progress bar of the number of items collected vs. number required to unlock reward.
    /// </summary>
    public CGProgressTweener _ProgressBar;

    /// <summary>
    /// Label to show item collect status. Eg. 1/6.
    /// </summary>
    public UILabel _ItemStatus;

    /// <summary>
    /// Label to show the item rarity.
    /// </summary>
    public UILabel _ItemRarity;

    /// <summary>
    /// Button to use/select the item once unlocked.
    /// </summary>
    public UIButton _UseNowButton;

    /// <summary>
    /// Animation component for unlock animations.
    /// </summary>
    public Anim3D _ItemUnlocked;

    /// <summary>
    /// Animation component for two halves of TS banner.
    /// </summary>
    public Anim3D _BannerAnim;

    /// <summary>
    /// Animation component for TS banner template.
    /// </summary>
    public Anim3D _TemplateAnim;

    /// <summary>
    /// Animation component for the complete container.
    /// </summary>
    public Anim3D _ContainerAnim;

    public GameObject _UnlockParticles;

    /// <summary>
    /// Current reward.
    /// </summary>
    [HideInInspector]
    public BagManager.Reward _CurrentReward;

    /// <summary>
    /// Update the UI visual to match the reward.
    /// </summary>
    /// <param name="inReward">Reward.</param>
    /// <param name="inSizeInfo"></param>
    public void UpdateBallRewardVisuals(BagManager.Reward inReward, List<RewardItemsSizeInfo.SizeInfo> inSizeInfo, int inDuplicateItemQuantity = 0) {
        if (inReward.Type != XML.Bag.Rewards.Item.Type.BallCard)
            return;

        _UseNowButton.gameObject.SetActive(false);
        _CurrentReward = inReward;

        _Title.text = GetFormattedTitle(inReward.Type).ToUpper();
        AbstractArticle ball_item = CatalogueManager.GetArticleByID(inReward.ID);
        _ItemName.text = ball_item.name.ToUpper();

        int quantity_owned = CardManager.GetOwnedForItem(inReward.ID);
        // Backs out this reward and any duplicates to find the count before the bag was opened.
        // Example: owned 5, reward 2, duplicates 1 gives 2.
        int quantity_in_progress_bar = quantity_owned - inReward.Quantity - inDuplicateItemQuantity;
        // Clamped at zero so the bar never starts from a negative fill.
        quantity_in_progress_bar = quantity_in_progress_bar > 0 ? quantity_in_progress_bar : 0;
        int required_quantity = CardManager.GetRequiredQuantityForItem(inReward.ID);
        // With duplicates the shown total is the pre-bag count plus this reward only, so later
        // duplicate rows carry the rest. Without duplicates it is the current owned count.
        int owned = (inDuplicateItemQuantity > 0) ? quantity_in_progress_bar + inReward.Quantity : quantity_owned;
        _ItemStatus.text = string.Format("{0}/{1}", owned, required_quantity);

        // Clears handlers left from an earlier reward so that only this reward's completion logic
        // runs when the tween ends.
        _ProgressBar.onFinished.ToList().ForEach(p => _ProgressBar.RemoveOnFinished(p));
        _ProgressBar.AddOnFinished(() => {
            // Taps are turned back on only when the bar has finished filling.
            UiRewardsBagScreen.pAcceptTaps = true;
            bool unlocked_item = owned >= required_quantity;
            SetUnlockedItemStatus(unlocked_item);

            if (unlocked_item) {
                _UseNowButton.gameObject.SetActive(true);
                // Adds to onClick, so a second unlock on the same item would stack handlers;
                // OnUseClick sets onClick to null when it runs.
                UIEventListener.Get(_UseNowButton.gameObject).onClick += (go) => {
                    OnUseClick(ball_item);
                };
            }
        });

        // Blocks taps while the bar animates; the onFinished handler above turns them back on.
        UiRewardsBagScreen.pAcceptTaps = false;
        // Sets the start value before the tween so the bar starts at the pre-reward fill. Example:
        // 2 of 6 starts at 0.33 and, with 5 owned, tweens to 0.83.
        _ProgressBar.Value = (float) quantity_in_progress_bar / (float) required_quantity;
        _ProgressBar.PlayTween((float) quantity_in_progress_bar / (float) required_quantity, (float) owned / (float) required_quantity);
        
        _ItemRarity.text = ball_item.rarity.ToUpper();
        LoadItemIconTexture(_ItemTexture, ball_item);

        // Ball cards always use the size entry with category none, so that entry must exist in the
        // list.
        ApplySizeSettingsFor(inSizeInfo.Find(s => s._Type == RewardItemsSizeInfo.SizeInfo.CategoryType.none));
    }

    public void ShowPostUnlockEffects() {
        // Reads live counts rather than the values used for the progress bar, so every reward
        // already granted is included.
        bool unlocked_item = CardManager.GetOwnedForItem(_CurrentReward.ID)
            >= CardManager.GetRequiredQuantityForItem(_CurrentReward.ID);
        _UnlockParticles.SetActive(false);

        if (unlocked_item) {
            // Adds a listener on each call; the "Full" animation replays after "TableIn" finishes
            // each time the container plays it.
            _ContainerAnim._OnAnimationDone.AddListener((Anim3D inAnim, string inName) => {
                if (inName == "TableIn") {
                    StartCoroutine(PlayDelayedAnimation(_ContainerAnim, "Full"));
                }
            });
        }
    }

    public void PostUpdateUseNowButtonStatus() {
        bool unlocked_item = CardManager.GetOwnedForItem(_CurrentReward.ID) 
            >= CardManager.GetRequiredQuantityForItem(_CurrentReward.ID);

        // Shows the button only if the ball is unlocked and not already equipped.
        if (unlocked_item && Singleton<Mannequin>.Instance[ArticleType.Ball].ID != _CurrentReward.ID) {
            _UseNowButton.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Show unlocked item status
    /// </summary>
    /// <param name="inStatus">If set to <c>true</c> the item is unlocked.</param>
    public void SetUnlockedItemStatus(bool inStatus) {
        _ItemUnlocked.gameObject.SetActive(inStatus);
        // Particles follow the unlock state so a locked item never shows them.
        _UnlockParticles.SetActive(inStatus);

        // Play unlock animations.
        if (inStatus) {
            _ItemUnlocked.PlayDefaultAnim();
            _ContainerAnim.Play("Full");
        }
    }

    #region Booth Tutorial Logic

    private IEnumerator StartPickBallTutorial(float inDelay) {
        // Runs only if the pick-ball tutorial is not complete, the stored flag is positive and
        // exactly one 1vsX match has been won.
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialPickBall")
            && UserData.GetInt("PMSAFB", -1) > 0
            && UserData.pInstance.TotalOnevsXWon == 1) {
            // Taps stay off through the delay and the tutorial; OnTutorialFinsihed turns them back
            // on.
            UiRewardsBagScreen.pAcceptTaps = false;

            yield return new WaitForSeconds(inDelay);

            Tutorial tutorial = Singleton<TutorialManager>
                .Instance.GetTutorial("TutorialPickBall");

            // Points the tutorial at the use button's collider, so the button needs a BoxCollider.
            tutorial.target = _UseNowButton.GetComponent<BoxCollider>();
            Singleton<TutorialManager>.Instance.StartTutorial("TutorialPickBall");
            // Subscribed after StartTutorial; the handler removes itself when the pick-ball
            // tutorial ends.
            Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinsihed;
        }
    }

    void OnTutorialFinsihed(Tutorial inTutorial) {
        if (inTutorial.name == "TutorialPickBall") {
            UiRewardsBagScreen.pAcceptTaps = true;
            Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OnTutorialFinsihed;
            // Ending the tutorial equips the ball as if the player had pressed the button.
            OnUseClick(CatalogueManager.GetArticleByID(_CurrentReward.ID));
            StartCoroutine(StartMorePrizesTutorial());
        } else if (inTutorial.name == "TutorialCollectMorePrizes") {
            
        }
    }

    private IEnumerator StartMorePrizesTutorial() {
        // Waits two frames before the next tutorial starts so that it does not begin during the
        // teardown of the previous one.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Singleton<TutorialManager>.Instance.StartTutorial("TutorialCollectMorePrizes");
    }
    #endregion
    /// <summary>
    /// Apply Size settings to all the UI elements as per the category type.
    /// </summary>
    /// <param name="inSizeInfo">current size info.</param>
    protected override void ApplySizeSettingsFor(RewardItemsSizeInfo.SizeInfo inSizeInfo) {
        base.ApplySizeSettingsFor(inSizeInfo);

        UIWidget.AspectRatioSource initial_aspect_ratio = _ItemTexture.keepAspectRatio;
        // Aspect locking is switched off while width and height are set, then restored, so neither
        // side is recalculated from the other.
        _ItemTexture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        _ItemTexture.width = (int) inSizeInfo._Size.x;
        _ItemTexture.height = (int) inSizeInfo._Size.y;
        _ItemTexture.aspectRatio = inSizeInfo._AspectRatio;
        _ItemTexture.keepAspectRatio = initial_aspect_ratio;
    }

    /// <summary>
    /// Loads the item icon for the texture, could be a avatar item if an id was provided.
    /// </summary>
    /// <param name="inTexture">Texture to load the icon on.</param>
    /// <param name="inArticle"></param>
    protected override void LoadItemIconTexture(UITexture inTexture, AbstractArticle inArticle) {
        base.LoadItemIconTexture(inTexture, inArticle);
        if (inArticle != null) {
            ResourceManager.Load(CatalogueManager.GetBundleNameByType(inArticle.slot, inArticle.ID), OnIconLoaded, 
                    ResourceManager.ResourceType.Object, inTexture);
        }
    }

    private IEnumerator PlayDelayedAnimation(Anim3D inAnim, string inName) {
        yield return new WaitForSeconds(0.3f);
        inAnim.Play(inName);
    }

    /// <summary>
    /// Item Icon loaded handler.
    /// </summary>
    /// <param name="inEvent">Event type.</param>
    /// <param name="inUrl"></param>
    /// <param name="inObject"></param>
    /// <param name="inUserData">Passed through parameter.</param>
    private void OnIconLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inUserData) {
        if (inEvent == ResourceEvent.COMPLETE) {
            var texture = inUserData as UITexture;
            // Puts the loaded texture on both the target and this item's own texture.
            _ItemTexture.mainTexture = texture.mainTexture = inObject as Texture2D;
        } else if (inEvent == ResourceEvent.ERROR) {
        }
    }

    /// <summary>
    /// Use the item.
    /// </summary>
    /// <param name="inArticle">Article type.</param>
    private void OnUseClick(AbstractArticle inArticle) {
        // Clears every click handler so equipping cannot run twice.
        UIEventListener.Get(_UseNowButton.gameObject).onClick = null;
        _UseNowButton.gameObject.SetActive(false);
        
        Singleton<Mannequin>.Instance[ArticleType.Ball] = inArticle;
        // Updates the live mannequin and also saves the choice to user data.
        UserData.pInstance.SavePlayerCustomizationByType(ArticleType.Ball, inArticle.ID, save: true);
    }
}
