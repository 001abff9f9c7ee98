/*
 * Fills one arena tier panel. PopulateMe shows the panel, sets the trophy, name and tier labels,
 * and requests the arena icon, which OnArenaIconLoaded applies when loading completes. AddCard
 * places a card under the grid for each item, and EndAddingGameItems lays out the grid once all
 * cards have been added.
 */
using UnityEngine;
using SelneRa;
using BRADADEX.WebService;

public class UIContainerTier : MonoBehaviour
{
    #region Inspector
    [SerializeField] private UILabel mLblTrophyRequired;
    [SerializeField] private UILabel mLblArenaName;
    [SerializeField] private UILabel mLblTierIndex;
    [SerializeField] private UITexture mArenaIcon;
    [SerializeField] private UIGrid mGameItemContainer;
    [SerializeField] private UICard mCardPrefab;
    [SerializeField] private UITexture mArenaTexture;
    [SerializeField] private GameObject mLockedIndicator;
    #endregion

    public GameObject pLockedIndicator
    {
        get { return this.mLockedIndicator; }
    }

    public UITexture pArenaTexture
    {
        get { return this.mArenaTexture; }
    }

    public void PopulateMe(string arenaName, int requiredTrophies, int arenaIndex)
    {
        this.gameObject.SetActive(true);
        this.mLblTrophyRequired.text = requiredTrophies.ToString();
        this.mLblArenaName.text = arenaName;
        // The label is one-based: arenaIndex 0 shows "1".
        this.mLblTierIndex.text = (arenaIndex + 1).ToString();

        // The Stage enum name for this index forms the icon's resource path; an index with no
        // Stage name gives its number as text.
        string lArenaId = ((Stage)arenaIndex).ToString();

        string lArenaTierIndex = "stadiumtiericons/" + lArenaId;
        ResourceManager.Load(lArenaTierIndex, this.OnArenaIconLoaded);
    }

    public void AddCard(string assetId, UICard.CardName type, string id, bool isRotatingItem = false)
    {
        UICard item = Instantiate(this.mCardPrefab, this.mGameItemContainer.transform) as UICard;

        item.Init(type);

        item._LblBallName.gameObject.SetActive(true);
        // The card's name label shows the catalog display name looked up by id.
        item._LblBallName.text = GSConfiguration.mCatalog.gameItems[id].displayName;

        item.pIsDeal = isRotatingItem;

        item.SetItemsInCard(assetId, 0, 0, 0f, id);
        // Turning off the collider keeps the card from taking taps.
        item.GetComponent<BoxCollider>().enabled = false;

        item.SetBallPrimaryType(id);
    }

    public void EndAddingGameItems()
    {
        this.mGameItemContainer.Reposition();
    }

    private void OnArenaIconLoaded(ResourceEvent inEvent, string inUrl, object inObj, object inUserData)
    {
        // Any event other than COMPLETE leaves the icon unchanged.
        if (inEvent == ResourceEvent.COMPLETE)
        {
            this.mArenaIcon.mainTexture = (Texture)inObj;
        }
    }
}
