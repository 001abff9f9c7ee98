using System;
using BRADADEX.WebService;

/// <summary>
/// Base of every piece the avatar can wear or kick (shirt, shorts, socks, shoes, hair, face, skin,
/// eyewear, facial hair, ball). An article is a plain data object built from a catalog item; the
/// subclasses load its assets onto the mannequin through Apply/Load and take them off again
/// through Remove/Unload.
/// </summary>
[Serializable]
public abstract class AbstractArticle
{
    /// <summary>
    /// Who the article is cut for. Female cuts carry the "Female_" prefix in their ID; Unisex
    /// articles are worn as they are by both genders; Generic articles have one look for everybody
    /// (a ball, for example) and are listed for both genders.
    /// </summary>
    public enum Gender
    {
        Male,
        Unisex,
        Female,
        Generic
    }

    public const string FemalePrefix = "Female_";

    public string ID = string.Empty;
    public string name = string.Empty;
    public string maleAssetPath = string.Empty;
    public string femaleAssetPath = string.Empty;
    public string previewImgId = string.Empty;
    public GameItem.ItemType itemType = GameItem.ItemType.None;
    public GameItem.Subcategory subCategory = GameItem.Subcategory.None;
    public Rarity itemRarity = Rarity.Common;
    public int stadiumTierUnlock;
    public bool defaultItem;
    public bool isLoaded;
    public bool isShippedWithApp;
    public Gender gender = Gender.Male;
    public SelneRa.UI.Locker.Customisation.ItemSlot itemSlot;

    private GameItem mGameItem;

    protected AbstractArticle()
    {
    }

    protected AbstractArticle(string inName)
    {
        name = inName;
    }

    /// <summary>
    /// Copies what every article shares from the catalog item and keeps the item itself; the
    /// subclasses copy the rest. A female cut is recognised by its ID; an item whose male and
    /// female assets are the same looks alike on both genders.
    /// </summary>
    protected AbstractArticle(GameItem inItem)
    {
        mGameItem = inItem;
        if (inItem == null)
        {
            return;
        }

        ID = inItem._id;
        name = inItem.displayName;
        maleAssetPath = inItem.maleAssetId;
        femaleAssetPath = inItem.femaleAssetId;
        previewImgId = inItem.previewImgId;
        itemType = inItem.type;
        subCategory = inItem.subcategory;
        itemRarity = inItem.rarity;
        stadiumTierUnlock = inItem.stadiumTierUnlock;

        if (!string.IsNullOrEmpty(ID) && ID.StartsWith(FemalePrefix))
        {
            gender = Gender.Female;
        }
        else if (!string.IsNullOrEmpty(maleAssetPath) && maleAssetPath == femaleAssetPath)
        {
            gender = Gender.Generic;
        }
        else
        {
            gender = Gender.Male;
        }
    }

    /// <summary>
    /// The slot the article is worn in; each subclass answers with its own.
    /// </summary>
    public virtual ArticleType slot { get; set; }

    /// <summary>
    /// The catalog item the article was built from, or the catalog's item with the same ID.
    /// </summary>
    public GameItem gameItem
    {
        get
        {
            if (mGameItem == null && !string.IsNullOrEmpty(ID) && GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.gameItems != null)
            {
                mGameItem = GSConfiguration.GetItem(ID);
            }
            return mGameItem;
        }
    }

    /// <summary>
    /// The rarity as its name ("Common", "Rare", ...).
    /// </summary>
    public string rarity
    {
        get { return itemRarity.ToString(); }
    }

    /// <summary>
    /// The catalog item's description (a localisation key), or an empty string.
    /// </summary>
    public string description
    {
        get
        {
            GameItem item = gameItem;
            return item != null && item.description != null ? item.description : string.Empty;
        }
    }

    /// <summary>
    /// True while the player does not own the article.
    /// </summary>
    public bool locked
    {
        get { return UserData.pInstance == null || !UserData.pInstance.IsItemOwned(ID); }
    }

    /// <summary>Puts the article on the mannequin.</summary>
    public virtual void Apply()
    {
    }

    /// <summary>Loads the article's assets.</summary>
    public virtual void Load()
    {
    }

    /// <summary>Releases the article's assets.</summary>
    public virtual void Unload()
    {
    }

    /// <summary>Takes the article off the mannequin.</summary>
    public virtual void Remove()
    {
        Unload();
    }
}
