/*
 * Keeps the avatar's ten worn articles (hair, shirt, shorts, socks, shoes, eyewear, facial hair,
 * skin, ball, face) and puts them on the player model. Each slot changes through a property whose
 * setter passes the previous article to the new one's Apply. An ArticleType indexer routes generic
 * reads and writes to those properties and ignores null writes. Outfits come either from saved
 * customization and equipped-item records, resolved slot by slot by GetResolvedCustomizationID
 * with a catalogue default as fallback, or from a queued OutfitData. A coroutine applies a queued
 * outfit one slot at a time and waits for each article to report that it has loaded. Init binds
 * the renderer fields to the current player's child meshes.
 */
using UnityEngine;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using BRADADEX.WebService;
using System.Collections;
using System;
using System.Collections.Generic;
using ItemType = BRADADEX.WebService.GameItem.ItemType;

public class Mannequin : Singleton<Mannequin> {
    #region Instance variables (26)

    /// <summary>
    /// Raised at the end of LoadOutfitDataFromDatabase, after the outfit is worn and the
    /// customization is saved.
    /// </summary>
    public Action OnLoadingPlayerOutfitFromDatabase;

    /// <summary>
    /// Raised by the ball setter with the new ball's ID, whenever the stored ball is not null.
    /// </summary>
    public Action<string> OnBallEquipped;

    public GameObject mannequinRoot;
    /// <summary>
    /// Set by Init from AvatarManager's current player; the renderer lookups search its direct
    /// children by name.
    /// </summary>
    public Transform player;
    Shirt _shirt;
    Shorts _shorts;
    Socks _socks;
    Shoes _shoes;
    Eyewear _eyewear;
    FacialHair _facialHair;
    Hair _hair;
    Skin _skin;
    BallData _ball;
    Face _faceStyle;
    /// <summary>
    /// Per-slot dirty flags. In this class only RestoreOldParts reads them: it reloads just the
    /// flagged slots from saved customization, then resets all ten to false.
    /// </summary>
    public bool pShirtDirty;
    public bool pFaceDirty;
    public bool pFacialHairDirty;
    public bool pShortsDirty;
    public bool pSocksDirty;
    public bool pShoesDirty;
    public bool pHairDirty;
    public bool pSkinDirty;
    public bool pBallDirty;
    public bool pEyewearDirty;

    public SkinnedMeshRenderer shirtRenderer;
    public SkinnedMeshRenderer shortsRenderer;
    public SkinnedMeshRenderer socksRenderer;
    public SkinnedMeshRenderer shoesRenderer;
    public SkinnedMeshRenderer eyewearRenderer;
    public SkinnedMeshRenderer hairRenderer;
    public SkinnedMeshRenderer skinRenderer;
    
    public SkinnedMeshRenderer[] eyes;

    public MeshRenderer _BallRenderer;
    public MeshRenderer GhostBallRenderer;
    public GameObject[] _BlobShadows;
    public MannequinLimb[] limbs;

    [SerializeField]
    private SkinnedMeshRenderer[] meshInfo;

    [SerializeField]
    private SkinnedMeshRenderer defaultHairInfo;

    //To prevent any changes in outfit before outfit is loaded from server at the initial time
    bool outfitLoadedOnce = false;
    /// <summary>
    /// The delay OnApplicationPause waits after the app resumes, once an outfit has been loaded at
    /// least once.
    /// </summary>
    float secondsAfterPauseToRefreshOutfit = 1.25f;
    #endregion Instance variables

    #region Properties (2)

    /// <summary>
    /// Builds a new array from Enum.GetValues on each call. GetArticleList, SetArticleList and the
    /// save loops all rely on this same enum-value order.
    /// </summary>
    public ArticleType[] articleTypes
    {
        get { return (ArticleType[])System.Enum.GetValues(typeof(ArticleType)); }
    }

    /// <summary>
    /// Setting null here throws, because Apply is called on the value; the indexer skips nulls
    /// before reaching the setter. The other slot properties behave the same way.
    /// </summary>
    public Shirt shirt
    {
        get
        {
            return _shirt;
        }

        set
        {
            _shirt = value.Apply(_shirt);
        }
    }

    public Shorts shorts
    {
        get
        {
            return _shorts;
        }

        set
        {
            _shorts = value.Apply(_shorts);
        }
    }

    public Socks socks
    {
        get
        {
            return _socks;
        }

        set
        {
            _socks = value.Apply(_socks);
        }
    }

    public Shoes shoes
    {
        get
        {
            return _shoes;
        }

        set
        {
            _shoes = value.Apply(_shoes);
        }
    }

    public Eyewear eyewear
    {
        get
        {
            return _eyewear;
        }

        set
        {
            _eyewear = value.Apply(_eyewear);
        }
    }

    public FacialHair facialHair
    {
        get
        {
            return _facialHair;
        }

        set
        {
            _facialHair = value.Apply(_facialHair);
        }
    }

    public Hair hair
    {
        get
        {
            return _hair;
        }

        set
        {
            _hair = value.Apply(_hair);
        }
    }

    public Skin skin
    {
        get
        {
            return _skin;
        }
        set
        {
            _skin = value.Apply(_skin);
        }
    }

    /// <summary>
    /// Same Apply pattern as the other slots, then OnBallEquipped gets the stored ball's ID. No
    /// event fires when Apply returns null or no handler is attached.
    /// </summary>
    public BallData ball
    {
        get
        {
            return _ball;
        }
        set
        {
            

            _ball = value.Apply(_ball);

            if (OnBallEquipped != null && _ball != null)
            {
                OnBallEquipped(_ball.ID);
            }
        }
    }

    public Face face
    {
        get
        {
            return _faceStyle;
        }

        set
        {
            _faceStyle = value.Apply(_faceStyle);
        }
    }

    public SkinnedMeshRenderer[] pMeshInfo
    {
        get { return meshInfo; }
    }

    public SkinnedMeshRenderer pDefaultHairInfo
    {
        get { return defaultHairInfo; }
    }

    #endregion Properties

    #region Unity lifecycle methods

    void Awake()
    {
        RegisterSingleton(this);
    }

    /// <summary>
    /// Unity runs this as a coroutine. On resume it stops at once if no outfit has loaded yet, and
    /// otherwise waits secondsAfterPauseToRefreshOutfit seconds; pausing itself does nothing.
    /// </summary>
    private IEnumerator OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            if (!outfitLoadedOnce)
            {
                yield break;
            }

            yield return new WaitForSeconds(secondsAfterPauseToRefreshOutfit);
        }
    }

    #endregion Unity lifecycle methods

    #region Public methods

    public void Init()
    {
        //Setting to null because it might be destoryed already externally
        player = null;

        // The avatar is fetched again on every call. Each renderer is looked up by child name only
        // while it is unassigned, and a renderer left over from a destroyed avatar compares equal
        // to null in Unity, so it is looked up again. A missing child, or a non-skinned renderer
        // under that name, throws.
        player = SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager.pCurrentPlayer.transform;
        if (shirtRenderer == null)
        {
            shirtRenderer = (SkinnedMeshRenderer)player.Find("CharM_TShirt").GetComponent<Renderer>();
        }

        if (shortsRenderer == null)
        {
            shortsRenderer = (SkinnedMeshRenderer)player.Find("Pants_Geo").GetComponent<Renderer>();
        }

        if (socksRenderer == null)
        {
            socksRenderer = (SkinnedMeshRenderer)player.Find("Socks_Geo").GetComponent<Renderer>();
        }

        if (shoesRenderer == null)
        {
            shoesRenderer = (SkinnedMeshRenderer)player.Find("Shoe_Geo").GetComponent<Renderer>();
        }

        if (skinRenderer == null)
        {
            skinRenderer = (SkinnedMeshRenderer)player.Find("Player_Geo").GetComponent<Renderer>();
        }

        if (mannequinRoot == null)
        {
            mannequinRoot = player.Find("ROOT").gameObject;
        }
    }

    /// <summary>
    /// Maps an ArticleType to its slot property. Types not listed read as null and are ignored on
    /// write.
    /// </summary>
    public AbstractArticle this[ArticleType a]
    {
        get
        {
            switch (a)
            {
                case ArticleType.Hair:
                    return hair;
                case ArticleType.Shirt:
                    return shirt;
                case ArticleType.Shoes:
                    return shoes;
                case ArticleType.Shorts:
                    return shorts;
                case ArticleType.Socks:
                    return socks;
                case ArticleType.Eyewear:
                    return eyewear;
                case ArticleType.Ball:
                    return ball;
                case ArticleType.Skin:
                    return skin;
                case ArticleType.Face:
                    return face;
                case ArticleType.FacialHair:
                    return facialHair;
                default:
                    return null;
            }
        }
        set
        {
            // A null article leaves the slot unchanged, since the property setters call Apply on
            // the value. The value's runtime type must match the slot, or the cast throws
            // InvalidCastException.
            if (value == null)
                return;
            
            switch (a)
            {
                case ArticleType.Hair:
                    hair = (Hair)value;
                    break;
                case ArticleType.Shirt:
                    shirt = (Shirt)value;
                    break;
                case ArticleType.Shoes:
                    shoes = (Shoes)value;
                    break;
                case ArticleType.Shorts:
                    shorts = (Shorts)value;
                    break;
                case ArticleType.Socks:
                    socks = (Socks)value;
                    break;
                case ArticleType.Eyewear:
                    eyewear = (Eyewear)value;
                    break;
                case ArticleType.Ball:
                    ball = (BallData)value;
                    break;
                case ArticleType.Skin:
                    skin = (Skin)value;
                    break;
                case ArticleType.Face:
                    face = (Face)value;
                    break;
                case ArticleType.FacialHair:
                    facialHair = (FacialHair)value;
                    break;
            }
        }
    }
	
	public void ApplyCategory(ArticleType inType,AbstractArticle inArticle)
	{
		this[inType] = inArticle;
	}

    /// <summary>
    /// Gets whats currently being worn by the mannequin
    /// </summary>
    public static Dictionary<ArticleType, AbstractArticle> GetCurrentUniform()
    {
        // Includes only the three kit slots and reads them from the singleton Instance rather than
        // from this object.
        return new Dictionary<ArticleType, AbstractArticle>()
        {
            { ArticleType.Shirt, Instance.shirt },
            { ArticleType.Shorts, Instance.shorts },
            { ArticleType.Socks, Instance.socks }
        };
    }

    /// <summary>
    /// Returns one entry per ArticleType in enum order, with null for empty slots; SetArticleList
    /// expects a list in this same order.
    /// </summary>
    public List<AbstractArticle> GetArticleList()
    {
        List<AbstractArticle> articleList = new List<AbstractArticle>();
        foreach (var type in articleTypes)
        {
            articleList.Add(this[type]);
        }

        return articleList;
    }

    public AbstractArticle GetCurrentArticleType(ArticleType type)
    {
        return this[type];
    }

    /// <summary>
    /// Pairs list entries with ArticleType values by position, so the list must follow
    /// GetArticleList's order and hold at least one item per enum value. A shorter list throws
    /// ArgumentOutOfRangeException, null entries keep the current article, and extra entries are
    /// ignored.
    /// </summary>
    public void SetArticleList(List<AbstractArticle> outfit)
    {
        int count = 0;
        foreach (var type in articleTypes)
        {
            this[type] = outfit[count];
            count++;
        }
    }

    public void RestoreOldParts()
    {
        // Counts as the initial load, so OnApplicationPause stops returning early.
        outfitLoadedOnce = true;

        OutfitData outfitData = new OutfitData();
     
        // Only dirty slots are filled, each from its own saved customization key; clean slots keep
        // whatever a new OutfitData holds.
        if (pHairDirty)
        {
            outfitData.hair = CatalogueManager.GetArticleByID(ArticleType.Hair, (string)PlayerIOManager.UserData.GetCustomizationName("HairKey")) as Hair;
        }

        if (pSkinDirty)
        {
            outfitData.skin = CatalogueManager.GetArticleByID(ArticleType.Skin, (string)PlayerIOManager.UserData.GetCustomizationName("SkinKey")) as Skin;
        }

        if (pShirtDirty)
        {
            outfitData.shirt = CatalogueManager.GetArticleByID(ArticleType.Shirt, (string)PlayerIOManager.UserData.GetCustomizationName("ShirtKey")) as Shirt;
        }

        if (pShortsDirty)
        {
            outfitData.shorts = CatalogueManager.GetArticleByID(ArticleType.Shorts, (string)PlayerIOManager.UserData.GetCustomizationName("ShortsKey")) as Shorts;
        }

        if (pSocksDirty)
        {
            outfitData.socks = CatalogueManager.GetArticleByID(ArticleType.Socks, (string)PlayerIOManager.UserData.GetCustomizationName("SocksKey")) as Socks;
        }

        if (pShoesDirty)
        {
            outfitData.shoes = CatalogueManager.GetArticleByID(ArticleType.Shoes, (string)PlayerIOManager.UserData.GetCustomizationName("ShoesKey")) as Shoes;
        }

        if (pEyewearDirty)
        {
            outfitData.eyewear = CatalogueManager.GetArticleByID(ArticleType.Eyewear, (string)PlayerIOManager.UserData.GetCustomizationName("EyewearKey")) as Eyewear;
        }

        if (pFaceDirty)
        {
            outfitData.Face = CatalogueManager.GetArticleByID(ArticleType.Face, (string)PlayerIOManager.UserData.GetCustomizationName("FaceStyleKey")) as Face;
        }

        if (pFacialHairDirty)
        {
            outfitData.facialHair = CatalogueManager.GetArticleByID(ArticleType.FacialHair, (string)PlayerIOManager.UserData.GetCustomizationName("FacialHairKey")) as FacialHair;
        }

        if (pBallDirty)
        {
            outfitData.Ball = CatalogueManager.GetArticleByID(ArticleType.Ball, (string)PlayerIOManager.UserData.GetCustomizationName("BallKey")) as BallData;
        }


        // The outfit is worn only when a database exists, but the dirty flags below are cleared
        // either way.
        if (PlayerIOManager.Database != null)
            outfitData.WearOutfit(this, PlayerIOManager.Database.GetJersyName(), PlayerIOManager.Database.GetJersyNumber(), PlayerIOManager.Database.GetJersyColor());

        pShirtDirty = false;
        pShoesDirty = false;
        pSocksDirty = false;
        pHairDirty = false;
        pSkinDirty = false;
        pShortsDirty = false;
        pBallDirty = false;
        pEyewearDirty = false;
        pFaceDirty = false;
        pFacialHairDirty = false;
    }

    public void LoadOutfitDataFromDatabase()
    {
        // Dresses from the resolved saved outfit with a blank name and number, then prints the
        // database's jersey name, number and color onto the shirt texture. When a shirt is
        // present, Database must already be set through PlayerIOManager.SetDatabase.
        outfitLoadedOnce = true;

        OutfitData outfitData = GetOutfitData();

        outfitData.WearOutfit(this, string.Empty, string.Empty, CustomJerseyColor.BLACK);

        if (outfitData.shirt != null)
            JerseyManager.SetJerseyTextureWithData(outfitData.shirt, PlayerIOManager.Database.GetJersyName(), PlayerIOManager.Database.GetJersyNumber(), PlayerIOManager.Database.GetJersyColor());

        // Writes the resolved IDs back, so the saved customization matches what was just worn.
        SavePlayerCustomization();

        if (OnLoadingPlayerOutfitFromDatabase != null)
        {
            OnLoadingPlayerOutfitFromDatabase();
        }
    }

    /// <summary>
    /// Removes and clears only hair, shirt, socks, shoes, shorts and skin; eyewear, ball, face and
    /// facial hair stay equipped. The backing fields are cleared directly because the property
    /// setters cannot take null.
    /// </summary>
    public void UnloadCurrentOutFit()
    {
        if (_hair != null)
        {
             _hair.Remove();
            _hair = null;
        }

        if (_shirt != null)
        {
            _shirt.Remove();
            _shirt = null;
        }

        if (_socks != null)
        {
             _socks.Remove();
            _socks = null;
        }

        if (_shoes != null)
        {
             _shoes.Remove();
            _shoes = null;
        }

        if (_shorts != null)
        {
             _shorts.Remove();
            _shorts = null;
        }

        if (_skin != null)
        {
             _skin.Remove();
            _skin = null;
        }
        
    }

    public void ReloadOutfitDataFromDatabase()
    {
        LoadOutfitDataFromDatabase();
    }

    /// <summary>
    /// A null outfit completes at once. StartCoroutine runs LoadQueued synchronously up to its
    /// first yield, so the catch only sees failures in that first step; failures after a yield stop
    /// the coroutine without reaching OnComplete.
    /// </summary>
    public void LoadQueuedOutfit(OutfitData inOutfitData, Action OnComplete)
    {

        if (inOutfitData == null)
        {
            if (OnComplete != null)
                OnComplete();

            return;
        }

        try
        {
            StartCoroutine(LoadQueued(inOutfitData, OnComplete));
        }
        catch (Exception)
        {
            if (OnComplete != null)
                OnComplete();
        }
    }
    

    /// <summary>
    /// Applies slots in a fixed order and yields one frame at a time until each article reports
    /// loaded, so one slot finishes before the next starts. Hair is not waited on, facial hair and
    /// face are optional, and every other slot must be non-null. If a loaded flag never turns true,
    /// OnComplete is never called.
    /// </summary>
    IEnumerator LoadQueued(OutfitData inOutfitData, Action OnComplete)
    {
        this[ArticleType.Hair] = inOutfitData.hair;

        this[ArticleType.Shirt] = inOutfitData.shirt;
        while (!inOutfitData.shirt.pLoadedShirt)
        {
            yield return null;
        }
        this[ArticleType.Shorts] = inOutfitData.shorts;
        while (!inOutfitData.shorts.pLoadedShorts)
        {
            yield return null;
        }

        this[ArticleType.Shoes] = inOutfitData.shoes;
        while (!inOutfitData.shoes.pLoadedShoes)
        {
            yield return null;
        }

        this[ArticleType.Socks] = inOutfitData.socks;
        while (!inOutfitData.socks.pLoadedSocks)
        {
            yield return null;
        }

        this[ArticleType.Skin] = inOutfitData.skin;
        while (!inOutfitData.skin.pLoadedSkin)
        {
            yield return null;
        }

        if (inOutfitData.facialHair != null)
        {
            this[ArticleType.FacialHair] = inOutfitData.facialHair;
            while (!inOutfitData.facialHair.pLoadedFacialHair)
            {
                yield return null;
            }
        }

        // The jersey texture is written after the body slots have loaded and before eyewear and
        // ball, using the database's name, number and color.
        if (PlayerIOManager.Database != null)
            JerseyManager.SetJerseyTextureWithData(inOutfitData.shirt, PlayerIOManager.Database.GetJersyName(), PlayerIOManager.Database.GetJersyNumber(), PlayerIOManager.Database.GetJersyColor());

        this[ArticleType.Eyewear] = inOutfitData.eyewear;
        while (!inOutfitData.eyewear.pLoadedEyewear)
        {
            yield return null;
        }

        this[ArticleType.Ball] = inOutfitData.Ball;
        while (!inOutfitData.Ball.pLoadedBall)
        {
            yield return null;
        }

        // The face blend shapes are fitted to the hair and eyewear applied above, so face stays
        // last. They are read from the singleton, which needs hair and eyewear set.
        if (inOutfitData.Face != null)
        {
            this[ArticleType.Face] = inOutfitData.Face;
            inOutfitData.Face.UpdateHeadGearBlendShape(Mannequin.Instance.hairRenderer,Mannequin.Instance.hair.ID);
            inOutfitData.Face.UpdateEyewearBlendShape(Mannequin.Instance.eyewearRenderer, Mannequin.Instance.eyewear.ID);

            inOutfitData.Face.UpdateEyes(eyes);
        }
        // A fixed half-second pause before OnComplete, because no loaded flag is awaited for the
        // face step.
        yield return new WaitForSeconds(0.5f);

        if (OnComplete != null)
            OnComplete();

    }

    //NOTE: Use this if you want the default outfit infomation
    public OutfitData GetOutfitData()
    {
        // Resolves all ten slots through GetResolvedCustomizationID. On a first play those calls
        // also change equippedItems: socks and shoes directly, shirt and shorts through
        // FilterEquippedItems.
        OutfitData outfitData = new OutfitData();

        outfitData.hair = CatalogueManager.GetArticleByID(ArticleType.Hair, GetResolvedCustomizationID(ArticleType.Hair)) as Hair;

        outfitData.skin = CatalogueManager.GetArticleByID(ArticleType.Skin, GetResolvedCustomizationID(ArticleType.Skin)) as Skin;

        outfitData.shirt = CatalogueManager.GetArticleByID(ArticleType.Shirt, GetResolvedCustomizationID(ArticleType.Shirt)) as Shirt;

        outfitData.shorts = CatalogueManager.GetArticleByID(ArticleType.Shorts, GetResolvedCustomizationID(ArticleType.Shorts)) as Shorts;

        outfitData.socks = CatalogueManager.GetArticleByID(ArticleType.Socks, GetResolvedCustomizationID(ArticleType.Socks)) as Socks;

        outfitData.shoes = CatalogueManager.GetArticleByID(ArticleType.Shoes, GetResolvedCustomizationID(ArticleType.Shoes)) as Shoes;

        outfitData.eyewear = CatalogueManager.GetArticleByID(ArticleType.Eyewear, GetResolvedCustomizationID(ArticleType.Eyewear)) as Eyewear;

        outfitData.Ball = CatalogueManager.GetArticleByID(ArticleType.Ball, GetResolvedCustomizationID(ArticleType.Ball)) as BallData;

        outfitData.Face = CatalogueManager.GetArticleByID(ArticleType.Face, GetResolvedCustomizationID(ArticleType.Face)) as Face;

        outfitData.facialHair = CatalogueManager.GetArticleByID(ArticleType.FacialHair, GetResolvedCustomizationID(ArticleType.FacialHair)) as FacialHair;

        outfitData._Gender = AvatarManager.GetCurrentGender();

        // The FIRST_EQUIP check runs after every lookup, so all slots above saw the same
        // first-play state. It then saves the marker together with the equipped items that
        // first-play resolution may have changed.
        if (!UserData.pPlayer.publicData.ContainsKey("FIRST_EQUIP"))
        {
            Dictionary<string, object> publicData = new Dictionary<string, object>()
            { {"FIRST_EQUIP", "True"}};

            GSUserData.SavePlayerData(publicData);
            GSEquipment.SaveEquipped(UserData.pPlayer.equippedItems, null);
        }

        return outfitData;
    }



    public AbstractArticle[] GetAppliedData()
    {
        // Ten entries, one per slot the indexer knows, filled in Enum.GetValues order; the same
        // content as GetArticleList, but as an array.
        AbstractArticle[] outfitData = new AbstractArticle[10];

        ArticleType[] types = (ArticleType[])System.Enum.GetValues(typeof(ArticleType));

        for (int i = 0; i < types.Length; i++)
        {
            outfitData[i] = this[types[i]];
        }

        return outfitData;
    }

    //NOTE: Save customization of player apart from ball since ball has different saving process
    public void SavePlayerCustomization()
    {
        // Skips Skin as well as Ball. Each ID is resolved again rather than read from the worn
        // articles, so it reflects saved data and catalogue defaults.
        ArticleType[] types = (ArticleType[])System.Enum.GetValues(typeof(ArticleType));

        for (int i = 0; i < types.Length; i++)
        {
            if (types[i] == ArticleType.Ball || types[i] == ArticleType.Skin)
                continue;

            UserData.pInstance.SavePlayerCustomizationByType(types[i], GetResolvedCustomizationID(types[i]));
        }
    }

    public bool IsEquippedItem(AbstractArticle inArticle)
    {
        // True when the article's own slot holds an article with the same ID. A null inArticle
        // throws, and the check reads the singleton, not this object.
        return Singleton<Mannequin>.Instance[inArticle.slot] != null && Singleton<Mannequin>.Instance[inArticle.slot].ID == inArticle.ID;
    }

    
    public AbstractArticle GetCurrentFacialBlend()
    {
        return _faceStyle;
    }

    public void EnableBlobShadows(bool enable)
    {
        // With no shadows assigned there is nothing to toggle; each array element must be
        // non-null.
        if (_BlobShadows == null)
            return;

        for (int i = 0; i < _BlobShadows.Length; i++)
        {
            _BlobShadows[i].SetActive(enable);
        }
    }

    #endregion Public methods

    #region Private methods

    //NOTE: uses default data when no data is availabe from server
    private string GetResolvedCustomizationID(ArticleType inType)
    {

        // A first play is when the player's public data lacks FIRST_EQUIP, and GetOutfitData saves
        // that key after resolving. Lookups without a ContainsKey check expect the key to exist.
        // Each value is later cast to string, so stored values must be strings or null.
        object data = null;
        bool initialPlay = !UserData.pPlayer.publicData.ContainsKey("FIRST_EQUIP");

            if (inType == ArticleType.Hair)
            {
                data = UserData.pPlayer.equippedItems[ItemType.Hair];
            }
            else if (inType == ArticleType.Shirt)
            {
                // Outside first play the shirt comes from HalfSleeve, else FullSleeve, else
                // Hoodie. For example, with both FullSleeve and Hoodie equipped, the FullSleeve ID
                // wins.
                if (initialPlay)
                {
                    // Each first-play slot takes its article from a separate
                    // GetRandomInventorySet(true) call, and Find must return an article of that
                    // type or reading ID throws.
                    data = CatalogueManager.GetRandomInventorySet(true).Find(e => e is Shirt).ID;
                    if (!string.IsNullOrEmpty((string)data))
                    {
                        AbstractArticle shirt = CatalogueManager.GetArticleByID(inType, (string)data);
                        CatalogueManager.Instance.FilterEquippedItems(UserData.pPlayer.equippedItems, shirt);
                    }
                }
                else if (UserData.pPlayer.equippedItems.ContainsKey(ItemType.HalfSleeve))
                    data = UserData.pPlayer.equippedItems[ItemType.HalfSleeve];
                else if (UserData.pPlayer.equippedItems.ContainsKey(ItemType.FullSleeve))
                    data = UserData.pPlayer.equippedItems[ItemType.FullSleeve];
                else
                    data = UserData.pPlayer.equippedItems[ItemType.Hoodie];
            }
            else if (inType == ArticleType.Shorts)
            {
                // Outside first play, shorts fall back from the Shorts entry to Pants.
                if (initialPlay)
                {
                    data = CatalogueManager.GetRandomInventorySet(true).Find(e => e is Shorts).ID;
                    if (!string.IsNullOrEmpty((string)data))
                    {
                        AbstractArticle sorts = CatalogueManager.GetArticleByID(inType, (string)data);
                        CatalogueManager.Instance.FilterEquippedItems(UserData.pPlayer.equippedItems, sorts);
                    }
                }
                else if (UserData.pPlayer.equippedItems.ContainsKey(ItemType.Shorts))
                    data = UserData.pPlayer.equippedItems[ItemType.Shorts];
                else
                    data = UserData.pPlayer.equippedItems[ItemType.Pants];
            }
            else if (inType == ArticleType.Socks)
            {
                if (initialPlay)
                {
                    data = CatalogueManager.GetRandomInventorySet(true).Find(e => e is Socks).ID;
                    if (!string.IsNullOrEmpty((string)data))
                    {
                        AbstractArticle socks = CatalogueManager.GetArticleByID(inType, (string)data);
                        // Socks and shoes write the random pick straight into equippedItems under
                        // the article's own itemType, rather than going through
                        // FilterEquippedItems.
                        UserData.pPlayer.equippedItems[socks.itemType] = socks.ID;
                    }
                }
                else
                {
                    data = UserData.pPlayer.equippedItems[ItemType.Socks];
                }
            }
            else if (inType == ArticleType.Shoes)
            {
                if (initialPlay)
                {
                    data = CatalogueManager.GetRandomInventorySet(true).Find(e => e is Shoes).ID;
                    if (!string.IsNullOrEmpty((string)data))
                    {
                        AbstractArticle shoes = CatalogueManager.GetArticleByID(inType, (string)data);
                        UserData.pPlayer.equippedItems[shoes.itemType] = shoes.ID;
                    }
                }
                else
                {
                    data = UserData.pPlayer.equippedItems[ItemType.Shoes];
                }
            }
            else if (inType == ArticleType.Eyewear)
                data = UserData.pPlayer.equippedItems[ItemType.Eyewear];
            else if (inType == ArticleType.Face)
            {
                // Face stays null when nothing is equipped, so the catalogue default below takes
                // over.
                if (UserData.pPlayer.equippedItems.ContainsKey(ItemType.Face))
                    data = UserData.pPlayer.equippedItems[ItemType.Face];
            }
            else if (inType == ArticleType.Skin)
            {
                if (initialPlay)
                {
                    // Skin is picked at random on first play, but nothing is recorded in
                    // equippedItems.
                    data = CatalogueManager.GetRandomInventorySet(true).Find(e => e is Skin).ID;
                }
                else
                {
                    data = UserData.pPlayer.equippedItems[ItemType.SkinType];
                }
        }
            else if (inType == ArticleType.FacialHair)
            {
                if (UserData.pPlayer.equippedItems.ContainsKey(ItemType.FacialHair))
                {
                data = UserData.pPlayer.equippedItems[ItemType.FacialHair];
                }
                else
                {
                    data = PlayerIOManager.UserData.GetCustomizationName("FacialHairKey");
                }
            }
            else if (inType == ArticleType.Ball)
            {
                // Ball always comes from the saved BallKey, never from equippedItems.
                data = PlayerIOManager.UserData.GetCustomizationName("BallKey");
            }
        string randomData;

        AbstractArticle defaultArticle = CatalogueManager.GetDefaultArticleByType(inType);

        // A null or empty ID falls back to the catalogue default; with no default, the null or
        // empty value is returned as it is.
        if (data == null || (data != null && string.IsNullOrEmpty((string)data)))
        {
            if (defaultArticle != null)
                randomData = defaultArticle.ID;
            else
                randomData = (string)data;
        }
        else
        {
            randomData = (string)data;
        }

       
        // A non-null ID is checked only when LockerRoomLogic lists articles for the type and a
        // default exists. Non-face IDs missing from gameItems, and face IDs missing from faceItems
        // when that map is loaded, become the default. For example, a saved shirt ID no longer in
        // gameItems returns the default shirt's ID.
        if (randomData != null && LockerRoomLogic.articleCat[inType].Length > 0)
        {
            if (defaultArticle != null)
            {
                if (inType != ArticleType.Face && !BRADADEX.WebService.GSConfiguration.mCatalog.gameItems.ContainsKey(randomData))
                    randomData = defaultArticle.ID;
                else if (inType == ArticleType.Face && BRADADEX.WebService.GSConfiguration.mCatalog.faceItems != null && !BRADADEX.WebService.GSConfiguration.mCatalog.faceItems.ContainsKey(randomData))
                    randomData = defaultArticle.ID;
            }
        }

        return randomData;
    }

    #endregion Private methods
}
