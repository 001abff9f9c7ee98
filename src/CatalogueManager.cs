/*
 * Resolves avatar articles from the static catalogue held on LockerRoomLogic.articleCat. It looks
 * articles up by ID, either within one type or across all types, maps IDs to their gender
 * variants, falls back to defaults, picks random outfits and builds icon bundle paths. Lookups
 * with an empty ID, or with no match for the requested gender, fall back to
 * GetDefaultArticleByType. GetFormattedKey turns a base ID into its gender variant, and both
 * GetResolveArticle and GetResolveOutfit search the per-type lists for that variant.
 * FilterEquippedItems is the one instance method; it edits a caller-owned map of equipped items in
 * place and reports whether anything changed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using BRADADEX.WebService;

/// <summary>
/// Manager class which manages the data structure representing player's avatar's articles
/// </summary>
public class CatalogueManager : Singleton<CatalogueManager>
{
    /// <summary>
    /// Keeps one registered instance: the first Awake registers itself, and any later copy destroys
    /// its whole GameObject, not just this component.
    /// </summary>
    void Awake()
    {
        if (!Singleton<CatalogueManager>.HasInstance())
        {
            RegisterSingleton(this);
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Maps a base ID to the ID used for the given gender. The article's own gender comes from a
    /// lookup across all types; when no article matches, it is treated as Male so the prefix rules
    /// still apply. Unisex articles keep their ID. Examples: ("Cap01", "Female") gives
    /// "Female_Cap01"; ("Female_Cap01", "Male") gives "Cap01"; ("Cap01", "Male") and
    /// ("Female_Cap01", "Female") come back unchanged. Any other gender string leaves the ID as it
    /// is.
    /// </summary>
    private static string GetFormattedKey(string ID, string gender)
    {
        AbstractArticle abstractArticle = GetArticleByID(ID);
        AbstractArticle.Gender currentGender = AbstractArticle.Gender.Male;

        if (abstractArticle != null)
        {
            currentGender = abstractArticle.gender;
        }

        if (currentGender == AbstractArticle.Gender.Unisex)
        {
            return ID;
        }

        string prefixString = "Female_";

        // The comparisons are case-sensitive and expect exactly "Male" or "Female".
        if ((gender == "Male") && ID.StartsWith(prefixString))
        {
            ID = ID.Replace(prefixString, string.Empty);
        }
        else if (gender == "Female" && !ID.StartsWith(prefixString))
        {
            // gender is "Female" here, so this builds the same prefix held in prefixString.
            ID = gender + "_" + ID;
        }

        return ID;
    }
    
    /// <summary>
    /// Gets the Resolved Article based on gender.
    /// </summary>
    /// <returns>new article</returns>
    /// <param name="inType">Article type.</param>
    /// <param name="id">Article id.</param>
    /// <param name="inGender">Gender.</param>
    private static AbstractArticle GetResolveArticle(ArticleType inType, string id, string inGender)
    {
        // A null or empty gender falls back to "Male", so an unspecified player resolves to the
        // male variant.
        string gender = "Male";
        if (!string.IsNullOrEmpty(inGender))
        {
            gender = inGender;
        }

        string current_id = GetFormattedKey(id, gender);
        // For the six gendered types, a match for this gender (or Unisex) with the mapped ID is
        // returned only when its ID differs from the input. A match with the same ID falls through
        // to the plain lookup at the end, and no match at all yields the type's default. Other
        // types, such as Skin and Ball, go straight to GetArticleByID(id).
        if (inType == ArticleType.Hair)
        {
            // The gender test compares the enum's name to the string, so only "Male" or "Female"
            // articles, plus Unisex ones, can match.
            Hair hair = LockerRoomLogic.articleCat.hair.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == current_id);
            if (hair != null)
            {
                if (hair.ID != id)
                {
                    return hair as AbstractArticle;
                }
            }
            else
            {
                // The "as Hair" cast yields null if the default entry for this type is not a Hair.
                return GetDefaultArticleByType(inType) as Hair;
            }
        }
        else if (inType == ArticleType.Shirt)
        {
            Shirt shirt = LockerRoomLogic.articleCat.shirts.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == current_id);
            if (shirt != null)
            {
                if (shirt.ID != id)
                {
                    return shirt as AbstractArticle;
                }
            }
            else
            {
                return GetDefaultArticleByType(inType) as Shirt;
            }
        }
        else if (inType == ArticleType.Shorts)
        {
            Shorts shorts = LockerRoomLogic.articleCat.shorts.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == current_id);
            if (shorts != null)
            {
                if (shorts.ID != id)
                {
                    return shorts as AbstractArticle;
                }
            }
            else
            {
                return GetDefaultArticleByType(inType) as Shorts;
            }
        }
        else if (inType == ArticleType.Socks)
        {
            Socks socks = LockerRoomLogic.articleCat.socks.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == current_id);
            if (socks != null)
            {
                if (socks.ID != id)
                {
                    return socks as AbstractArticle;
                }
            }
            else
            {
                return GetDefaultArticleByType(inType) as Socks;
            }
        }
        else if (inType == ArticleType.Shoes)
        {
            Shoes shoes = LockerRoomLogic.articleCat.shoes.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == current_id);
            if (shoes != null)
            {
                if (shoes.ID != id)
                {
                    return shoes as AbstractArticle;
                }
            }
            else
            {
                return GetDefaultArticleByType(inType) as Shoes;
            }
        }
        else if (inType == ArticleType.Face)
        {
            Face face = LockerRoomLogic.articleCat.facialStyles.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == current_id);
            if (face != null)
            {
                if (face.ID != id)
                {
                    return face as AbstractArticle;
                }
            }
            else
            {
                return GetDefaultArticleByType(inType) as Face;
            }
        }
        
        // Reached when the mapped ID equals the input or when the type has no branch above. It
        // searches every type for the unmapped id, so an empty id yields the default of the first
        // type that has one.
        return GetArticleByID(id);
    }
    
    /// <summary>
    /// Gets the article by identifier.
    /// </summary>
    /// <returns>The article.</returns>
    /// <param name="type">Type.</param>
    /// <param name="articleID">Article ID.</param>
    public static AbstractArticle GetArticleByID(ArticleType type, string articleID)
    {
        // An empty or null ID yields the type's default rather than a miss; GetRandomInventorySet
        // relies on this when the player owns nothing of a type.
        if (string.IsNullOrEmpty(articleID))
        {
            return GetDefaultArticleByType(type);
        }

        // Reads through ReadOnlyCopy. GetArticleByID(string) moves on to the next type only when
        // this returns null.
        return LockerRoomLogic.articleCat.ReadOnlyCopy.GetArticle(type, articleID);
    }
    
    /// <summary>
    /// Gets the article by identifier.
    /// </summary>
    /// <returns>The article.</returns>
    /// <param name="idString">Identifier string to lookup.</param>
    public static AbstractArticle GetArticleByID(string idString)
    {
        // Types are tried in enum declaration order and the first non-null hit wins, so an ID
        // shared by two types resolves to the earlier type. Because an empty ID returns each
        // type's default, an empty string gives the default of the first type that has one.
        ArticleType[] types = (ArticleType[])Enum.GetValues(typeof(ArticleType));

        foreach (ArticleType type in types)
        {
            AbstractArticle result = GetArticleByID(type, idString);

            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the resolved article.
    /// </summary>
    /// <returns>The resolved article.</returns>
    /// <param name="inType">Type.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="inGender">In gender.</param>
    public static AbstractArticle GetResolvedArticle(ArticleType inType, string id, string inGender)
    {
        // Public entry point over GetResolveArticle, with the same arguments and fallbacks.
        return GetResolveArticle(inType, id, inGender);
    }
    
    /// <summary>
    /// Gets the resolve outfit.
    /// </summary>
    /// <returns>The resolve outfit.</returns>
    /// <param name="inOutfitdata">In outfitdata.</param>
    public static OutfitData GetResolveOutfit(OutfitData inOutfitdata)
    {
        // Edits the passed outfit in place and returns the same reference; a null outfit is
        // returned as null. Hair may be null and is then left alone, but the other five slots are
        // dereferenced directly, so they must be set.
        if (inOutfitdata != null)
        {
            // Gender defaults to "Male" when the outfit's _Gender is null or empty, matching
            // GetResolveArticle.
            string gender = "Male";

            if (!string.IsNullOrEmpty(inOutfitdata._Gender))
            {
                gender = inOutfitdata._Gender;
            }

            if (inOutfitdata.hair != null)
            {
                // Each slot follows the same pattern: map the current ID to this gender, then
                // replace the slot only if a match with a different ID exists. A match that is the
                // same ID is kept, and no match for this gender falls back to the type's default.
                string current_Id = GetFormattedKey(inOutfitdata.hair.ID, gender);
                Hair hair = LockerRoomLogic.articleCat.hair.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == current_Id);
                if (hair != null)
                {
                    if (hair.ID != inOutfitdata.hair.ID)
                    {
                        inOutfitdata.hair = null;
                        inOutfitdata.hair = hair;
                    }
                }
                else
                {
                    inOutfitdata.hair = GetDefaultArticleByType(ArticleType.Hair) as Hair;
                }
            }
            
            // curentID is reused for each remaining slot. Each lambda captures the variable, but
            // Find runs immediately, so each search sees the value just assigned.
            string curentID = GetFormattedKey(inOutfitdata.shirt.ID, gender);
            Shirt shirt = LockerRoomLogic.articleCat.shirts.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == curentID);
            if (shirt != null)
            {
                if (shirt.ID != inOutfitdata.shirt.ID)
                {
                    inOutfitdata.shirt = null;
                    inOutfitdata.shirt = shirt;
                }
            }
            else
            {
                inOutfitdata.shirt = GetDefaultArticleByType(ArticleType.Shirt) as Shirt;
            }
            
            curentID = GetFormattedKey(inOutfitdata.shorts.ID, gender);
            Shorts shorts = LockerRoomLogic.articleCat.shorts.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == curentID);
            if (shorts != null)
            {
                if (shorts.ID != inOutfitdata.shorts.ID)
                {
                    inOutfitdata.shorts = null;
                    inOutfitdata.shorts = shorts;
                }
            }
            else
            {
                inOutfitdata.shorts = GetDefaultArticleByType(ArticleType.Shorts) as Shorts;
            }
            
            curentID = GetFormattedKey(inOutfitdata.socks.ID, gender);
            Socks socks = LockerRoomLogic.articleCat.socks.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == curentID);
            if (socks != null)
            {
                if (socks.ID != inOutfitdata.socks.ID)
                {
                    inOutfitdata.socks = null;
                    inOutfitdata.socks = socks;
                }
            }
            else
            {
                inOutfitdata.socks = GetDefaultArticleByType(ArticleType.Socks) as Socks;
            }
            
            curentID = GetFormattedKey(inOutfitdata.shoes.ID, gender);
            Shoes shoes = LockerRoomLogic.articleCat.shoes.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == curentID);
            if (shoes != null)
            {
                if (shoes.ID != inOutfitdata.shoes.ID)
                {
                    inOutfitdata.shoes = null;
                    inOutfitdata.shoes = shoes;
                }
            }
            else
            {
                inOutfitdata.shoes = GetDefaultArticleByType(ArticleType.Shoes) as Shoes;
            }
            
            curentID = GetFormattedKey(inOutfitdata.Face.ID, gender);
            Face face = LockerRoomLogic.articleCat.facialStyles.Find(p => (p.gender.ToString() == gender || p.gender == AbstractArticle.Gender.Unisex) && p.ID == curentID);
            if (face != null)
            {
                if (face.ID != inOutfitdata.Face.ID)
                {
                    inOutfitdata.Face = null;
                    inOutfitdata.Face = face;
                }
            }
            else
            {
                inOutfitdata.Face = GetDefaultArticleByType(ArticleType.Face) as Face;
            }
        }
        return inOutfitdata;
    }
            
    /// <summary>
    /// Gets the default article by type.
    /// </summary>
    /// <returns>The default article.</returns>
    /// <param name="type">Type.</param>
    public static AbstractArticle GetDefaultArticleByType(ArticleType type)
    {
        // The catalogue supplies which index is the default for the type. The length check guards
        // only against an empty list, so the index must also be in range.
        int index = LockerRoomLogic.articleCat.GetDefaultItem(type);
        if(LockerRoomLogic.articleCat.ReadOnlyCopy[type].Length>0)
        {
            return LockerRoomLogic.articleCat.ReadOnlyCopy[type][index];
        }
        else
        {
            // An empty list logs a high-priority exception and returns null, so the fallback paths
            // can still hand callers null.
            SelneRa.CGDebug.LogException("No item found at index " + index + " of type " + type.ToString(), SelneRa.CGDebug.Priority.High);
            return null;
        }
    }
    
    /// <summary>
    /// Gets the random avatar set.
    /// </summary>
    /// <returns>The random avatar set.</returns>
    /// <param name="excludeSets">Exclude sets.</param>
    public static List<AbstractArticle> GetRandomAvatarSet(bool isMale, params string[] excludeSets)
    {
        // Builds one random outfit from the whole catalogue in the fixed order shirt, shorts,
        // socks, shoes, skin. IDs in excludeSets are dropped from every type. The gender filter
        // applies only when isMale is true, removing Female-tagged clothing; when isMale is false
        // all genders stay, and skins are never gender-filtered.
        List<string> excludeList = new List<string>(excludeSets);
        List<AbstractArticle> avatarSet = new List<AbstractArticle>();

        List<Shirt> shirts = LockerRoomLogic.articleCat.shirts.FindAll(e => !excludeList.Contains(e.ID) && (!isMale || e.gender != AbstractArticle.Gender.Female));
        List<Shorts> shorts = LockerRoomLogic.articleCat.shorts.FindAll(e => !excludeList.Contains(e.ID) && (!isMale || e.gender != AbstractArticle.Gender.Female));
        List<Socks> socks = LockerRoomLogic.articleCat.socks.FindAll(e => !excludeList.Contains(e.ID) && (!isMale || e.gender != AbstractArticle.Gender.Female));
        List<Shoes> shoes = LockerRoomLogic.articleCat.shoes.FindAll(e => !excludeList.Contains(e.ID) && (!isMale || e.gender != AbstractArticle.Gender.Female));
        List<Skin> skins = LockerRoomLogic.articleCat.skins.FindAll(e => !excludeList.Contains(e.ID));
        
        // UnityEngine.Random.Range with ints excludes the upper bound, so rd falls in 0..Count-1;
        // for example, a Count of 4 gives 0 to 3. Each filtered list needs at least one entry for
        // the indexing to succeed.
        int rd = UnityEngine.Random.Range(0, shirts.Count);
        avatarSet.Add(shirts[rd]);
        rd = UnityEngine.Random.Range(0, shorts.Count);
        avatarSet.Add(shorts[rd]);
        rd = UnityEngine.Random.Range(0, socks.Count);
        avatarSet.Add(socks[rd]);
        rd = UnityEngine.Random.Range(0, shoes.Count);
        avatarSet.Add(shoes[rd]);
        rd = UnityEngine.Random.Range(0, skins.Count);
        avatarSet.Add(skins[rd]);

        return avatarSet;
    }
    
    /// <summary>
    /// Gets the random inventory set.
    /// </summary>
    /// <returns>The random inventory set.</returns>
    public static List<AbstractArticle> GetRandomInventorySet(bool isMale)
    {
        // Picks a random outfit from what the player owns rather than from the whole catalogue, in
        // the order shirt, shorts, socks, shoes, skin. Inventory entries are bucketed by their
        // itemType string, compared case-insensitively against the GameItem.ItemType names.
        List<AbstractArticle> avatarSet = new List<AbstractArticle>();
        List<string> inventoryShirtIDs = new List<string>();
        List<string> inventoryShortsIDs = new List<string>();
        List<string> inventorySocksIDs = new List<string>();
        List<string> inventoryShoesIDs = new List<string>();

        foreach (BRADADEX.LocalPlayerData.InventoryEntry item in UserData.pPlayer.inventory.Values)
        {
            // The four sleeve and shirt styles all fill the shirt slot; Shorts and Pants both fill
            // the shorts slot below.
            if (item.itemType.Equals(GameItem.ItemType.HalfSleeve.ToString(), StringComparison.OrdinalIgnoreCase)
                || item.itemType.Equals(GameItem.ItemType.FullSleeve.ToString(), StringComparison.OrdinalIgnoreCase)
                || item.itemType.Equals(GameItem.ItemType.Hoodie.ToString(), StringComparison.OrdinalIgnoreCase)
                || item.itemType.Equals(GameItem.ItemType.TShirt.ToString(), StringComparison.OrdinalIgnoreCase))
            { inventoryShirtIDs.Add(item._id); }

            if (item.itemType.Equals(GameItem.ItemType.Shorts.ToString(), StringComparison.OrdinalIgnoreCase) ||
                item.itemType.Equals(GameItem.ItemType.Pants.ToString(), StringComparison.OrdinalIgnoreCase))
            { inventoryShortsIDs.Add(item._id); }

            if (item.itemType.Equals(GameItem.ItemType.Socks.ToString(), StringComparison.OrdinalIgnoreCase)) { inventorySocksIDs.Add(item._id); }

            if (item.itemType.Equals(GameItem.ItemType.Shoes.ToString(), StringComparison.OrdinalIgnoreCase)) { inventoryShoesIDs.Add(item._id); }
        }

        // With an empty bucket the ID passed is null, so GetArticleByID returns the type's default
        // instead of an owned item.
        int randm = UnityEngine.Random.Range(0, inventoryShirtIDs.Count);
        avatarSet.Add(GetArticleByID(ArticleType.Shirt, inventoryShirtIDs.Count > 0 ? inventoryShirtIDs[randm] : null));

        randm = UnityEngine.Random.Range(0, inventoryShortsIDs.Count);
        avatarSet.Add(GetArticleByID(ArticleType.Shorts, inventoryShortsIDs.Count > 0 ? inventoryShortsIDs[randm] : null));

        randm = UnityEngine.Random.Range(0, inventorySocksIDs.Count);
        avatarSet.Add(GetArticleByID(ArticleType.Socks, inventorySocksIDs.Count > 0 ? inventorySocksIDs[randm] : null));

        randm = UnityEngine.Random.Range(0, inventoryShoesIDs.Count);
        avatarSet.Add(GetArticleByID(ArticleType.Shoes, inventoryShoesIDs.Count > 0 ? inventoryShoesIDs[randm] : null));

        // Skin is not taken from inventory: it is drawn from the full skin list, and its ID is
        // then looked up again by type.
        randm = UnityEngine.Random.Range(0, LockerRoomLogic.articleCat.skins.Count);
        avatarSet.Add(GetArticleByID(ArticleType.Skin, LockerRoomLogic.articleCat.skins[randm].ID));
        return avatarSet;
    }

    /// <summary>
    ///    Convert the type to bundle name.
    /// </summary>
    /// <param name="type">The article type.</param>
    /// <param name="assetName">The asset name.</param>
    /// <returns>Returns the bundle name based on article type.</returns>
    public static string GetBundleNameByType(ArticleType type, string assetName)
    {
        // Starts null, so a type with no branch below produces just assetName, because
        // concatenating null with a string gives the string.
        string path = null;

        // Asset names with the "WC_" prefix ignore type and map to the flags bundle named by the
        // second underscore-separated part; for example, "WC_ABC_1" becomes "lockerroomflags/ABC".
        if (assetName.StartsWith("WC_"))
        {
            string[] parts = assetName.Split('_');
            return "lockerroomflags/" + parts[1];
        }
        // Otherwise the type picks the folder; for example, (Shirt, "tee_01") gives
        // "shirticons/tee_01".
        if (type == ArticleType.Shirt)
        {
            path = "shirticons/";
        }
        else if (type == ArticleType.Shorts)
        {
            path = "shortsicons/";
        }
        else if (type == ArticleType.Shoes)
        {
            path = "shoesicons/";
        }
        else if (type == ArticleType.Socks)
        {
            path = "socksicons/";
        }
        else if (type == ArticleType.Hair)
        {
            path = "hairicons/";
        }
        else if (type == ArticleType.Ball)
        {
            path = "ballicons/";
        }
        else if (type == ArticleType.Skin)
        {
            path = "skinicons/";
        }
        else if (type == ArticleType.Face)
        {
            path = "faceicons/";
        }
        return path + assetName;
    }
    
    public static List<AbstractArticle> GetArticleList(ArticleType type)
    {
        // Returns null while the catalogue is unassigned. Otherwise ToList builds a new list, so
        // callers can change it without touching the catalogue.
        if (LockerRoomLogic.articleCat != null)
        {
            return LockerRoomLogic.articleCat[type].ToList<AbstractArticle>();
        }
        return null;
    }

    /// <summary>
    /// Updates the caller's equipped-item map so that it holds article, and returns true when the
    /// map changed. The Ball entry is always removed first, and that removal does not count as a
    /// change. Types within the shirt family, and within the shorts family, replace each other: for
    /// example, with {Hoodie: "h1"} and a TShirt "t2", Hoodie is removed, TShirt maps to "t2", and
    /// the result is true.
    /// </summary>
    public bool FilterEquippedItems(Dictionary<GameItem.ItemType, string> equipedItems, AbstractArticle article)
    {
        // These groups decide which types replace each other; a new shirt-like type must be added
        // both here and in the condition below.
        GameItem.ItemType[] shirts = {GameItem.ItemType.FullSleeve, GameItem.ItemType.HalfSleeve, GameItem.ItemType.Hoodie, GameItem.ItemType.TShirt};
        GameItem.ItemType[] shorts = {GameItem.ItemType.Shorts, GameItem.ItemType.Pants};

        bool hasUpdated = false;

        equipedItems.Remove(GameItem.ItemType.Ball);
        if (article.itemType == GameItem.ItemType.FullSleeve || article.itemType == GameItem.ItemType.HalfSleeve || article.itemType == GameItem.ItemType.Hoodie || article.itemType == GameItem.ItemType.TShirt)
        { 
            for (int i = 0; i < shirts.Length; i++)
            {
                if (equipedItems.ContainsKey(shirts[i]) && equipedItems[shirts[i]] != article.ID)
                {
                    equipedItems.Remove(shirts[i]);
                    // The article is added once after the loop unless already stored.
                    hasUpdated = true;
                }
            }
            // An entry under the article's own type with the same ID survives the loop, so nothing
            // is added and hasUpdated can stay false.
            if (!equipedItems.ContainsKey(article.itemType))
            {
                equipedItems.Add(article.itemType, article.ID);
                hasUpdated = true;
            }
        }
        else if (article.itemType == GameItem.ItemType.Shorts || article.itemType == GameItem.ItemType.Pants)
        {
            for (int i = 0; i < shorts.Length; i++)
            {
                if (equipedItems.ContainsKey(shorts[i]) && equipedItems[shorts[i]] != article.ID)
                {
                    equipedItems.Remove(shorts[i]);
                    hasUpdated = true;
                }
            }
            if (!equipedItems.ContainsKey(article.itemType))
            {
                equipedItems.Add(article.itemType, article.ID);
                hasUpdated = true;
            }
        }
        else if (equipedItems.ContainsKey(article.itemType))
        {
            if(equipedItems[article.itemType] != article.ID)
            {
                equipedItems[article.itemType] = article.ID;
                hasUpdated = true;
            }
        }
        else
        {
            // A type seen for the first time is logged as an error and then added anyway, which
            // counts as a change.
            Debug.LogError("Item type " + article.itemType + " Item exisits " + equipedItems.ContainsKey(article.itemType) + " value " + (equipedItems.ContainsKey(article.itemType) ? equipedItems[article.itemType] : string.Empty) + " article id " + article.ID);
            equipedItems.Add(article.itemType, article.ID);
            hasUpdated = true;
        }

        return hasUpdated;
    }
}
