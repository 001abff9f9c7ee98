using System;
using System.Collections.Generic;
using System.Text;
using BRADADEX.WebService;

/// <summary>
/// The client-side catalogue of everything the avatar can wear or kick, one list per kind of
/// article, built from the server configuration (the "gameItems" and "faceItems" data sets).
/// LockerRoomLogic.articleCat holds the one the game uses; Load builds it once the configuration
/// has arrived and pIsReady tells whether that has happened.
/// </summary>
[Serializable]
public class ArticleCatalogue
{
    public List<Shirt> shirts = new List<Shirt>();
    public List<Shorts> shorts = new List<Shorts>();
    public List<Socks> socks = new List<Socks>();
    public List<Shoes> shoes = new List<Shoes>();
    public List<Hair> hair = new List<Hair>();
    public List<Skin> skins = new List<Skin>();
    public List<Face> facialStyles = new List<Face>();
    public List<Eyewear> eyewears = new List<Eyewear>();
    public List<FacialHair> facialHairs = new List<FacialHair>();
    public List<BallData> balls = new List<BallData>();

    static bool mIsReady = false;
    static bool mIsListening = false;

    ArticleCatalogue mReadOnlyCopy;

    /// <summary>
    /// True once a catalogue has been built from the configuration and set as
    /// LockerRoomLogic.articleCat.
    /// </summary>
    public static bool pIsReady
    {
        get { return mIsReady && LockerRoomLogic.articleCat != null; }
    }

    public ArticleCatalogue()
    {
    }

    /// <summary>
    /// Builds one article per catalog item, in the catalog's order: every shirt cut goes to
    /// shirts, shorts and pants to shorts, skin types to skins; faces come from the face items.
    /// Items of a kind the avatar does not wear are left out.
    /// </summary>
    public ArticleCatalogue(Catalog inCatalog)
    {
        if (inCatalog == null)
        {
            return;
        }

        if (inCatalog.gameItems != null)
        {
            foreach (GameItem item in inCatalog.gameItems.Values)
            {
                Add(item);
            }
        }

        if (inCatalog.faceItems != null)
        {
            foreach (FaceItem item in inCatalog.faceItems.Values)
            {
                if (item != null)
                {
                    facialStyles.Add(new Face(item));
                }
            }
        }
    }

    void Add(GameItem inItem)
    {
        if (inItem == null)
        {
            return;
        }

        switch (inItem.type)
        {
            case GameItem.ItemType.HalfSleeve:
            case GameItem.ItemType.FullSleeve:
            case GameItem.ItemType.Hoodie:
            case GameItem.ItemType.TShirt:
                shirts.Add(new Shirt(inItem));
                break;
            case GameItem.ItemType.Shorts:
            case GameItem.ItemType.Pants:
                shorts.Add(new Shorts(inItem));
                break;
            case GameItem.ItemType.Socks:
                socks.Add(new Socks(inItem));
                break;
            case GameItem.ItemType.Shoes:
                shoes.Add(new Shoes(inItem));
                break;
            case GameItem.ItemType.Hair:
                hair.Add(new Hair(inItem));
                break;
            case GameItem.ItemType.SkinType:
                skins.Add(new Skin(inItem));
                break;
            case GameItem.ItemType.Eyewear:
                eyewears.Add(new Eyewear(inItem));
                break;
            case GameItem.ItemType.FacialHair:
                facialHairs.Add(new FacialHair(inItem));
                break;
            case GameItem.ItemType.Ball:
                balls.Add(new BallData(inItem));
                break;
        }
    }

    /// <summary>
    /// Builds the game's catalogue as soon as the configuration is loaded (at once when it already
    /// is) and sets it as LockerRoomLogic.articleCat.
    /// </summary>
    public static void Load()
    {
        if (mIsListening)
        {
            return;
        }
        mIsListening = true;
        GSConfiguration.AddConfigLoadedListener(OnConfigLoaded);
    }

    static void OnConfigLoaded(Catalog inCatalog)
    {
        mIsListening = false;
        GSConfiguration.RemoveConfigLoadedListener(OnConfigLoaded);
        LockerRoomLogic.articleCat = new ArticleCatalogue(inCatalog);
        mIsReady = true;
    }

    /// <summary>
    /// A copy whose lists are the catalogue's own at the time of the first read, so that callers
    /// sorting or trimming what they get leave the catalogue as it is. The articles are shared.
    /// </summary>
    public ArticleCatalogue ReadOnlyCopy
    {
        get
        {
            if (mReadOnlyCopy == null)
            {
                mReadOnlyCopy = new ArticleCatalogue();
                mReadOnlyCopy.shirts.AddRange(shirts);
                mReadOnlyCopy.shorts.AddRange(shorts);
                mReadOnlyCopy.socks.AddRange(socks);
                mReadOnlyCopy.shoes.AddRange(shoes);
                mReadOnlyCopy.hair.AddRange(hair);
                mReadOnlyCopy.skins.AddRange(skins);
                mReadOnlyCopy.facialStyles.AddRange(facialStyles);
                mReadOnlyCopy.eyewears.AddRange(eyewears);
                mReadOnlyCopy.facialHairs.AddRange(facialHairs);
                mReadOnlyCopy.balls.AddRange(balls);
                mReadOnlyCopy.mReadOnlyCopy = mReadOnlyCopy;
            }
            return mReadOnlyCopy;
        }
    }

    /// <summary>
    /// The articles of one kind, in catalogue order (a new array on every read).
    /// </summary>
    public AbstractArticle[] this[ArticleType inType]
    {
        get
        {
            switch (inType)
            {
                case ArticleType.Skin:
                    return skins.ToArray();
                case ArticleType.Hair:
                    return hair.ToArray();
                case ArticleType.Shirt:
                    return shirts.ToArray();
                case ArticleType.Shorts:
                    return shorts.ToArray();
                case ArticleType.Socks:
                    return socks.ToArray();
                case ArticleType.Shoes:
                    return shoes.ToArray();
                case ArticleType.Ball:
                    return balls.ToArray();
                case ArticleType.Face:
                    return facialStyles.ToArray();
                case ArticleType.Eyewear:
                    return eyewears.ToArray();
                case ArticleType.FacialHair:
                    return facialHairs.ToArray();
                default:
                    return new AbstractArticle[0];
            }
        }
    }

    /// <summary>
    /// The article of that kind with that ID, or null.
    /// </summary>
    public AbstractArticle GetArticle(ArticleType inType, string inID)
    {
        if (string.IsNullOrEmpty(inID))
        {
            return null;
        }

        AbstractArticle[] articles = this[inType];
        for (int i = 0; i < articles.Length; i++)
        {
            if (articles[i] != null && articles[i].ID == inID)
            {
                return articles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Index in this[inType] of the kind's default article: the first one flagged as a default
    /// item, else the first one (0, also for an empty kind).
    /// </summary>
    public int GetDefaultItem(ArticleType inType)
    {
        AbstractArticle[] articles = this[inType];
        for (int i = 0; i < articles.Length; i++)
        {
            if (articles[i] != null && articles[i].defaultItem)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// The asset-bundle folder the articles of a kind load from ("hair/", "balls/", ...); the
    /// asset's own name goes after it. A kind with no folder of its own gives an empty string.
    /// The asset name does not change the folder.
    /// </summary>
    public static string GetBundleNameByArticleType(ArticleType inType, string inAssetName)
    {
        switch (inType)
        {
            case ArticleType.Hair:
                return "hair/";
            case ArticleType.Shirt:
                return "torso/";
            case ArticleType.Shorts:
                return "shorts/";
            case ArticleType.Socks:
                return "socks/";
            case ArticleType.Shoes:
                return "shoes/";
            case ArticleType.Ball:
                return "balls/";
            case ArticleType.Eyewear:
                return "eyewear/";
            case ArticleType.FacialHair:
                return "facehair/";
            default:
                return string.Empty;
        }
    }

    public override string ToString()
    {
        StringBuilder text = new StringBuilder();
        foreach (ArticleType type in Enum.GetValues(typeof(ArticleType)))
        {
            AbstractArticle[] articles = this[type];
            text.Append(type).Append(" (").Append(articles.Length).Append("):");
            for (int i = 0; i < articles.Length; i++)
            {
                text.Append(' ').Append(articles[i].ID);
            }
            text.Append('\n');
        }
        return text.ToString();
    }
}
