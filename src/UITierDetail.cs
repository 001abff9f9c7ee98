/*
 * Builds a scrolling list of arena tiers from the catalog's PvP medal entries, with one container
 * per tier, and fills each container with cards for the balls that tier unlocks. ShowAtTier stores
 * the requested tier and populates the list. A spring panel then scrolls the list so that tier
 * lines up with a target marker, but only after the table has been laid out. Tier images load
 * asynchronously and are assigned as each load completes.
 */
using System.Collections;
using BRADADEX.WebService;
using UnityEngine;
using SelneRa;
using System.Collections.Generic;

public class UITierDetail : GuiPanel
{
    [SerializeField]
    private UIContainerTier mPfUIContainerTier;
    [SerializeField]
    private UITable mMainContainerTable;
    [SerializeField]
    private Transform mTargetPosition;
    [SerializeField]
    private SpringPanel mSpringPanel; 
    [SerializeField]
    private int mPlayersCurrentArena;
    private UIContainerTier[] mStadiumTables;

    public void ShowAtTier(int tier)
    {
        Show(true);
        mPlayersCurrentArena = tier; 
        PopulateTiers();
        // The scroll that uses this strength starts only later, once the table reposition callback
        // fires.
        mSpringPanel.strength = 800;
    }

    public void OnCloseBtnClicked()
    {
        Hide(true);
        Object.Destroy(gameObject);
    }

    protected override void OnHidden()
    {
        base.OnHidden();
        SelneRa.UserNotifyManager.pInstance.DisableShowiningPopup();
    }

    /// <summary>
    /// Populate the Tiers together with multiple Tier Cards for each Tier.
    /// </summary>
    private void PopulateTiers()
    {
        int numberOfStadiums =  GSConfiguration.mCatalog.pvpMedals.Count ;

        mStadiumTables = new UIContainerTier[numberOfStadiums];
        for (int i = 0; i < numberOfStadiums; i++)
        {
            UIContainerTier tempContainer = Utilities.Instantiate<UIContainerTier>(mPfUIContainerTier.gameObject, i.ToString(), mPfUIContainerTier.transform.parent);
            // Container i is paired with Stage value i for its title and with medal entry i + 1
            // for its data.
            tempContainer.PopulateMe(Localization.Get(((Stage)i).ToString()), GSConfiguration.mCatalog.pvpMedals[i + 1].promoteMedals, i);
            mStadiumTables[i] = tempContainer;
            // The container's texture is passed as user data so the load callback knows which
            // UITexture to fill.
            ResourceManager.Load("tierimages/" + GSConfiguration.mCatalog.pvpMedals[i + 1].stadiumName, OnTierImageLoaded, ResourceManager.ResourceType.Object, tempContainer.pArenaTexture, true, false);
            // arenaTier is 1-based: with arenaTier 3, containers 0 to 2 are unlocked and container
            // 3 onward shows the lock.
            if (i > UserData.pPlayer.arenaTier - 1) { tempContainer.pLockedIndicator.SetActive(true); }else{tempContainer.pLockedIndicator.SetActive(false);}
        }
        AddCardsAndReposition(numberOfStadiums);
    }
    /// <summary>
    /// Adds a card for each ball to the tier that unlocks it, then repositions the tiers.
    /// </summary>
    private void AddCardsAndReposition(int numberOfStadiums)
    {
        foreach (KeyValuePair<string, GameItem> keyValuePair in GSConfiguration.mCatalog.gameItems)
        {
            if(keyValuePair.Value.type == GameItem.ItemType.Ball)
            {
                // stadiumTierUnlock is 1-based, so a ball that unlocks at tier 1 goes into
                // container 0.
                mStadiumTables[keyValuePair.Value.stadiumTierUnlock - 1].AddCard(keyValuePair.Value._id, UICard.CardName.PLAYERPROFILE, keyValuePair.Value._id, false);
            }
        }    
        for (int i = 0; i < numberOfStadiums; i++)
        {
            mStadiumTables[i].EndAddingGameItems();
        } 
        // The offset in ShowSelectedArena depends on laid-out positions, so scrolling waits for
        // the reposition to finish.
        mMainContainerTable.DelayedReposition(() =>
            {
                
                StartCoroutine(ShowSelectedArena(mPlayersCurrentArena));

            });
    }

    private void OnTierImageLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inUserData)
    {
        // Any event other than COMPLETE leaves the texture unchanged.
        if (inEvent == ResourceEvent.COMPLETE)
        {
            (inUserData as UITexture).mainTexture = inObject as Texture;
        }
    }

    private IEnumerator ShowSelectedArena(int selectedArena)
    {

        // The tier value is used directly as the array index here.
        Transform tempParent = mStadiumTables[selectedArena].transform.parent;
        // Reparenting puts the tier and the target in the same local space. For example, a tier at
        // y -900 and a target at y -100 give a diff of -800, which raises the spring target by
        // 800.
        mStadiumTables[selectedArena].transform.SetParent(mTargetPosition.parent);
        float diff = mStadiumTables[selectedArena].transform.localPosition.y - mTargetPosition.localPosition.y;
        mSpringPanel.target = new Vector3(mSpringPanel.target.x, mSpringPanel.target.y - diff, mSpringPanel.target.z);
        mSpringPanel.enabled = true;

        // The original parent is restored only after the frame ends.
        yield return new WaitForEndOfFrame();
        mStadiumTables[selectedArena].transform.SetParent(tempParent);
        if (UserData.pPlayer._NewArenaUnlocked)
        {
            // Clearing the flag lets the unlock animation play once, not every time the panel
            // opens.
            UserData.pPlayer.SetArenaUnlockStatus(false);
            mStadiumTables[selectedArena].GetComponent<Animator>().SetTrigger("Tier_Unlock");
        }
    }
}
