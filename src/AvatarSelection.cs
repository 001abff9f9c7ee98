/*
 * Runs the first-time gender pick: it loads the selection panel, dresses a male and a female
 * challenger side by side, and commits the one chosen. ShowPanel loads the panel prefab. If the
 * config disables selection or loading fails, it goes straight to a male fallback instead.
 * OnPanelLoad then instantiates the panel and LoadPlayers starts both outfit loads. OnOutFitReady
 * waits for both outfit callbacks before showing the panel and starting looping warmups. A pick
 * then goes through OnSelectingPlayer, which rewrites owned items and loads the outfit onto the
 * Mannequin, and ends in OnLoadingComplete, which stops the loops, removes both challengers and
 * raises OnAvatarSelectionHide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using UnityEngine;

public class AvatarSelection : GuiPanel {

    /// <summary>
    /// Raised when selection ends by any path: the male fallbacks in OnPanelLoad, OnHiding and
    /// OnLoadingComplete. Each raise checks for null first, so having no listener is fine.
    /// </summary>
    public static System.Action OnAvatarSelectionHide;
    //! Reference to the Menu Marker
    public Transform _MaleAvatarMarker = null;
    public Transform _FemaleAvatarMarker = null;

    private OutfitData mChosenOutfit;

    /// <summary>
    /// Outstanding challenger outfit loads. It starts at 2 for the two calls in LoadPlayers, and
    /// OnOutFitReady decrements it once per callback, using the value before decrementing to choose
    /// each challenger's first clip.
    /// </summary>
    private int mTotalAvatarsToLoad = 2;

    /// <summary>
    /// Set at the end of OnSelectingPlayer so further taps while the outfit loads are ignored.
    /// </summary>
    private bool mSelectedAvatar = false;

    public static void ShowPanel() {
        // Create and show the menu
        if (GameDataConfig.GetBool("ShowAvatarSelection",true))
        {
            // Loads asynchronously; the callback forwards whatever event the resource manager
            // reports to OnPanelLoad.
            ResourceManager.Load("playerselect/Panel - PlayerSelect",
                (ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inData) =>
                {
                    OnPanelLoad(inEvent, inURL, inObject, inData);
                });
        }
        else
        {
            // Selection is off (the ShowAvatarSelection flag defaults to true), so this reuses the
            // load-error path: the player still gets the male avatar and listeners still hear
            // OnAvatarSelectionHide.
            OnPanelLoad(ResourceEvent.ERROR, null, null, null);
        }
    }

    public void OnSelectingMaleAvatar()
    {
        OnSelectingPlayer(true);
    }

    public void OnSelectingFemaleAvatar()
    {
        OnSelectingPlayer(false);
    }

    protected override void OnShown()
    {
        base.OnShown();
        // OnOutFitReady calls Show only after both challengers are dressed, so the pick-player
        // tutorial starts over a fully populated panel.
        Singleton<TutorialManager>.Instance.StartTutorial("TutorialPickPlayer");
    }

    private void OnHiding(GuiPanel panel)
    {
        // Detaching first means this handler fires at most once per subscription.
        panel.OnDidHide -= OnHiding;
        if(OnAvatarSelectionHide != null)
        {
            OnAvatarSelectionHide();
        }
    }

    // Hook for when the menu has loaded
    private static void OnPanelLoad(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inData)
    {
        // Only COMPLETE and ERROR are handled; any other event shows nothing and raises no hide
        // event.
        if (inEvent == ResourceEvent.COMPLETE)
        {
            try
            {
                // Create the menu
                AvatarSelection lPlayerSelection = Utilities.Instantiate<AvatarSelection>
                    (inObject, "Panel - PlayerSelect", Singleton<GuiManager>.Instance._Root.transform);
                lPlayerSelection.LoadPlayers();
            }
            catch
            {
                // If instantiating or LoadPlayers throws, the same male setup as a load error runs
                // so the flow can continue.
                CGDebug.LogException("An exception occured while trying to instantiate \"Panel - PlayerSelect\", proceeding with male avatar", CGDebug.Priority.High);
                Singleton<AvatarManager>.Instance.PickPlayerWithGender(true);
                Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.FTUE);
                Singleton<PlayerModelAligner>.Instance.PlayWarmingUpForFTUE();
                if (OnAvatarSelectionHide != null)
                {
                    OnAvatarSelectionHide();
                }
            }
        }
        else if (inEvent == ResourceEvent.ERROR)
        {
            Singleton<AvatarManager>.Instance.PickPlayerWithGender(true);
            Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.FTUE);
            Singleton<PlayerModelAligner>.Instance.PlayWarmingUpForFTUE();
            if (OnAvatarSelectionHide != null)
            {
                OnAvatarSelectionHide();
            }
        }
    }

    private void LoadPlayers()
    {
        // Creates the challengers under the names later used by GetChallenger and
        // RemoveChallenger, and stands each on its marker.
        Singleton<ChallengerMannequin>.Instance.CreateNewChallenger("Male", "Male");
        Singleton<ChallengerMannequin>.Instance.CreateNewChallenger("Female", "Female");
        Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(_MaleAvatarMarker, "Male", "Male");
        Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(_FemaleAvatarMarker, "Female", "Female");

        // The male challenger wears the Mannequin's current outfit with its gender forced to Male.
        // The female one gets a random outfit whose draw excludes the male shirt's ID.
        OutfitData lData = Singleton<Mannequin>.Instance.GetOutfitData();
        lData._Gender = "Male";
        Singleton<ChallengerMannequin>.Instance.LoadChallengerOutfit("Male", lData, OnOutFitReady);
        Singleton<ChallengerMannequin>.Instance.LoadChallengerOutfit("Female", GetNextUniqueOutfit(lData.shirt.ID, "Female"), OnOutFitReady);
    }

    /// <summary>
    /// Fills an outfit for inGender from a random avatar set whose exclusion list holds inExcludeID
    /// and one fixed shirt ID. Each article is re-fetched by ID and stored in the slot matching its
    /// runtime type. IDs that resolve to null and types without a case are skipped, leaving that
    /// slot unset.
    /// </summary>
    OutfitData GetNextUniqueOutfit(string inExcludeID, string inGender)
    {
        OutfitData mChosenOutfit = new OutfitData();
        List<AbstractArticle> lAvatarSet = CatalogueManager.GetRandomAvatarSet(inGender == "Male", new string[] { inExcludeID, "Event_Shirt_01" });
        for(int i = 0; i < lAvatarSet.Count; i++)
        {
            AbstractArticle mArticle = CatalogueManager.GetArticleByID(lAvatarSet[i].ID);
            if(mArticle != null)
            {
                if(mArticle is Shirt)
                {
                    mChosenOutfit.shirt = (Shirt)mArticle;
                }
                else if (mArticle is Shorts)
                {
                    mChosenOutfit.shorts = (Shorts)mArticle;
                }
                else if (mArticle is Socks)
                {
                    mChosenOutfit.socks = (Socks)mArticle;
                }
                else if (mArticle is Hair)
                {
                    mChosenOutfit.hair = (Hair)mArticle;
                }
                else if (mArticle is Shoes)
                {
                    mChosenOutfit.shoes = (Shoes)mArticle;
                }
            }
        }
        // Face, skin, hair, eyewear and ball are not part of the random set, so they come from
        // catalogue defaults.
        mChosenOutfit.Face = CatalogueManager.GetDefaultArticleByType(ArticleType.Face) as Face;
        mChosenOutfit.skin = CatalogueManager.GetDefaultArticleByType(ArticleType.Skin) as Skin;
        mChosenOutfit.hair = CatalogueManager.GetDefaultArticleByType(ArticleType.Hair) as Hair;
        mChosenOutfit.eyewear = CatalogueManager.GetDefaultArticleByType(ArticleType.Eyewear) as Eyewear;
        mChosenOutfit.Ball = CatalogueManager.GetDefaultArticleByType(ArticleType.Ball) as BallData;
        mChosenOutfit._Gender = inGender;
        return mChosenOutfit;
    }

    private void OnOutFitReady(PrototypeChallenger inChallenger)
    {
        // The first callback (counter 2) plays Warmup and the second (counter 1) plays
        // Warmup_Knee, so the pair start on different clips.
        if(mTotalAvatarsToLoad == 2)
        {
            inChallenger.PlayAnimation("Warmup");
        }
        else if(mTotalAvatarsToLoad == 1)
        {
            inChallenger.PlayAnimation("Warmup_Knee");
        }
        mTotalAvatarsToLoad--;
        // With both ready, the panel shows and each challenger gets an endless alternating loop.
        // The other challenger, found by flipping this one's Male/Female tag, continues from
        // Warmup, and this one from Warmup_Knee, matching what each already plays.
        if(mTotalAvatarsToLoad == 0)
        {
            Show(true);
            StartCoroutine(PlayNextWarmup("Warmup", Singleton<ChallengerMannequin>.Instance.GetChallenger((inChallenger.tag == "Male") ? "Female" : "Male")._Animation));
            StartCoroutine(PlayNextWarmup("Warmup_Knee", inChallenger._Animation));
        }
    }

    private IEnumerator PlayNextWarmup(string inAnim, Animation inAnimComponent)
    {
        // Waits until the current clip reaches normalized time 1, plays the other clip, then
        // recurses, so Warmup and Warmup_Knee alternate with no exit of their own.
        // StopAllCoroutines in OnLoadingComplete ends it.
        yield return new WaitUntil(() => inAnimComponent[inAnim].normalizedTime >= 1f);
        string anim_name = inAnim == "Warmup" ? "Warmup_Knee" : "Warmup";
        inAnimComponent.Play(anim_name);
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(PlayNextWarmup(anim_name, inAnimComponent));
    }

    private void OnSelectingPlayer(bool isMale)
    {
        if(mSelectedAvatar)
        {
            return;
        }
        mChosenOutfit = Singleton<ChallengerMannequin>.Instance.GetChallenger((isMale) ? "Male" : "Female")._OutfitData;
        OutfitData lSelectedOutfit = Singleton<Mannequin>.Instance.GetOutfitData();
        // Inventory is rewritten only when the chosen shirt differs from the Mannequin's current
        // one. The male challenger was dressed from that outfit, so picking male normally skips
        // this block, while the female draw excluded that shirt.
        if (mChosenOutfit.shirt.ID != lSelectedOutfit.shirt.ID)
        {
            // The current shirt, shorts, socks and shoes are removed from owned items; then the
            // chosen ones are granted and saved as the customization for each type.
            if (UserData.pInstance.IsItemOwned(lSelectedOutfit.shirt.ID))
            {
                UserData.pInstance.PlayerOwnedItems.Remove(lSelectedOutfit.shirt.ID);
            }
            if (UserData.pInstance.IsItemOwned(lSelectedOutfit.shorts.ID))
            {
                UserData.pInstance.PlayerOwnedItems.Remove(lSelectedOutfit.shorts.ID);
            }
            if (UserData.pInstance.IsItemOwned(lSelectedOutfit.socks.ID))
            {
                UserData.pInstance.PlayerOwnedItems.Remove(lSelectedOutfit.socks.ID);
            }
            if (UserData.pInstance.IsItemOwned(lSelectedOutfit.shoes.ID))
            {
                UserData.pInstance.PlayerOwnedItems.Remove(lSelectedOutfit.shoes.ID);
            }
            UserData.pInstance.AddToOwnedItems(mChosenOutfit.shirt.ID, 1, true);
            UserData.pInstance.SavePlayerCustomizationByType(ArticleType.Shirt, mChosenOutfit.shirt.ID, true);
            UserData.pInstance.AddToOwnedItems(mChosenOutfit.shorts.ID, 1, true);
            UserData.pInstance.SavePlayerCustomizationByType(ArticleType.Shorts, mChosenOutfit.shorts.ID, true);
            UserData.pInstance.AddToOwnedItems(mChosenOutfit.socks.ID, 1, true);
            UserData.pInstance.SavePlayerCustomizationByType(ArticleType.Socks, mChosenOutfit.socks.ID, true);
            UserData.pInstance.AddToOwnedItems(mChosenOutfit.shoes.ID, 1, true);
            UserData.pInstance.SavePlayerCustomizationByType(ArticleType.Shoes, mChosenOutfit.shoes.ID, true);
            // An outfit may have no eyewear (the catalogue's default may be missing) and no facial
            // hair (the random one of the other gender has none).
            if (mChosenOutfit.eyewear != null)
            {
                UserData.pInstance.AddToOwnedItems(mChosenOutfit.eyewear.ID, 1, true);
                UserData.pInstance.SavePlayerCustomizationByType(ArticleType.Eyewear, mChosenOutfit.eyewear.ID, true);
            }
            if (mChosenOutfit.facialHair != null)
            {
                UserData.pInstance.AddToOwnedItems(mChosenOutfit.facialHair.ID, 1, true);
                UserData.pInstance.SavePlayerCustomizationByType(ArticleType.FacialHair, mChosenOutfit.facialHair.ID, true);
            }
            // Unlike the other pieces, the face is granted and saved only if it isn't already
            // owned.
            if (!UserData.pInstance.IsItemOwned(mChosenOutfit.Face.ID))
            {
                UserData.pInstance.AddToOwnedItems(mChosenOutfit.Face.ID, 1, true);
                UserData.pInstance.SavePlayerCustomizationByType(ArticleType.Face, mChosenOutfit.Face.ID, true);
            }
        }
        // The tutorial ends, the avatar is picked and posed for FTUE, and the chosen outfit is
        // queued on the Mannequin; OnLoadingComplete runs when that load reports done.
        Singleton<TutorialManager>.Instance.FinishTutorial();
        //! Make sure Mannequin is CurrentOutFit Free.
        Singleton<Mannequin>.Instance.UnloadCurrentOutFit();
        Singleton<AvatarManager>.Instance.PickPlayerWithGender(isMale);
        Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.FTUE);
        Singleton<PlayerModelAligner>.Instance.PlayWarmingUpForFTUE();
        Singleton<Mannequin>.Instance.LoadQueuedOutfit(mChosenOutfit, OnLoadingComplete);
        mSelectedAvatar = true;
    }

    private void OnLoadingComplete()
    {
        // Stops the never-ending PlayNextWarmup loops before the challengers they animate are
        // removed.
        StopAllCoroutines();
        Singleton<ChallengerMannequin>.Instance.RemoveChallenger("Male");
        Singleton<ChallengerMannequin>.Instance.RemoveChallenger("Female");
        if (OnAvatarSelectionHide != null)
        {
            OnAvatarSelectionHide();
        }
        Hide(true);
    }
}
