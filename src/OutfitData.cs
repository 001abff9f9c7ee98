/*
 * Holds one outfit as a Unity-serialized set of article slots (shirt, shorts, socks, shoes, hair,
 * skin, ball, face) plus price, currency and lock flags. Initialise reads the user's owned items
 * to set ownership, and HasEquiptedOutfit combines that result with IsWearingOutfit. WearOutfit
 * copies the outfit's slots onto a Mannequin, and ReCustomizeOutfit re-applies the articles
 * already in those slots. A slot whose ID is empty counts as absent throughout. isOwned stays
 * false until Initialise runs.
 */
using UnityEngine;

[System.Serializable]
public class OutfitData
{
    public string name;
    public string ID;
    public string gloveId;
    
    /// <summary>
    /// Is the outfit locked or unlocked
    /// </summary>
    public bool locked;

    public bool isActive = true;
    /// <summary>
    /// Initialise sets this to zero when every non-empty slot is already owned, so the shown price
    /// can drop to nothing.
    /// </summary>
    public int _Cost;
    public CurrencyType pCurrencyType;

    public Shirt shirt;
    public Shorts shorts;
    public Socks socks;
    public Eyewear eyewear;
    public Shoes shoes;
    public Hair hair;
    public Skin skin;
    public BallData Ball;
    public Face Face;
    public FacialHair facialHair;
    public string _Gender;
    public bool isSale = false;
    
    /// <summary>
    /// Counts calls to HandlePurchaseComplete, is compared against the number of IDs from
    /// GetOutfitIds, and is reset to zero once that number is reached or an exception is caught.
    /// </summary>
    private int _purchaseCount = 0;
    
    private bool _isOwned = false;
    public bool isOwned 
    {
        get { return _isOwned; }
    }
    
    public OutfitData()
    {
        locked = true;
        name = string.Empty;
        ID = string.Empty;
    }
    
    /// <summary>
    /// Counts the non-empty IDs among shirt, socks, hair, shoes, skin, shorts and Ball, and how
    /// many of those the user owns. Face is not counted. Those seven fields must be non-null
    /// because their IDs are read without a check. For example, with shirt, shorts and Ball set and
    /// two of them owned, 2 is not 3, so the outfit stays unowned and _Cost keeps its value.
    /// </summary>
    public void Initialise()
    {
        // Resets first so that a repeated call reflects current user data rather than an earlier
        // result.
        _isOwned = false;
        int itemIdsCount = 0, ownedItemsCount = 0;
        
		if(!string.IsNullOrEmpty(shirt.ID))
		{
			itemIdsCount++;
			ownedItemsCount += (PlayerIOManager.UserData.IsItemOwned(shirt.ID) == true) ? 1 : 0;
		}

		if(!string.IsNullOrEmpty(socks.ID))
		{
			itemIdsCount++;
			ownedItemsCount += (PlayerIOManager.UserData.IsItemOwned(socks.ID) == true) ? 1 : 0;
		}
		
		if(!string.IsNullOrEmpty(hair.ID))
		{
			itemIdsCount++;
			ownedItemsCount += (PlayerIOManager.UserData.IsItemOwned(hair.ID) == true) ? 1 : 0;
		}

		if(!string.IsNullOrEmpty(shoes.ID))
		{
			itemIdsCount++;
			ownedItemsCount += (PlayerIOManager.UserData.IsItemOwned(shoes.ID) == true) ? 1 : 0;
		}
		
		if(!string.IsNullOrEmpty(skin.ID))
		{
			itemIdsCount++;
			ownedItemsCount += (PlayerIOManager.UserData.IsItemOwned(skin.ID) == true) ? 1 : 0;
		}
		
		if(!string.IsNullOrEmpty(shorts.ID))
		{
			itemIdsCount++;
			ownedItemsCount += (PlayerIOManager.UserData.IsItemOwned(shorts.ID) == true) ? 1 : 0;
		}
		
		if(!string.IsNullOrEmpty(Ball.ID))
		{
            itemIdsCount++;
			ownedItemsCount += (PlayerIOManager.UserData.IsItemOwned(Ball.ID) == true) ? 1 : 0;
        }
        
        // With no non-empty IDs both counts are 0, so an empty outfit becomes owned and free.
        if (ownedItemsCount == itemIdsCount)
        {
            _isOwned = true;
            _Cost = 0;
        }
    }
    
	/// <summary>
	/// Forwards with updateJerseyText false, so the jersey texture is not set on this path; name,
	/// number and color are not read here.
	/// </summary>
	public void WearOutfit(Mannequin mannequin, string name, string number, CustomJerseyColor color)
	{
		WearOutfit(mannequin, false);
	}

	public void WearOutfit(Mannequin mannequin, bool updateJerseyText = true)
    {
        // Skips all assignment when the mannequin already reports this outfit.
        if (mannequin.GetOutfitData() == this)
        {
            return;
        }
        
        if (shirt != null && shirt.ID != string.Empty)
        {
            mannequin[ArticleType.Shirt] = shirt;
			if(updateJerseyText)
			{
				// Reads the shirt back from the mannequin slot after assigning it, so the texture
				// is set on whatever the slot now holds.
				JerseyManager.SetJerseyTexture((Shirt)mannequin[ArticleType.Shirt]);
			}
        }

        if (shorts != null && shorts.ID != string.Empty)
        {
            mannequin[ArticleType.Shorts] = shorts;
        }

        if (socks != null && socks.ID != string.Empty)
        {
            mannequin[ArticleType.Socks] = socks;
        }

        if (shoes != null && shoes.ID != string.Empty)
        {
            mannequin[ArticleType.Shoes] = shoes;
        }

        if (hair != null && hair.ID != string.Empty)
        {
            mannequin[ArticleType.Hair] = hair;
        }

        if (skin != null && skin.ID != string.Empty)
        {
            mannequin[ArticleType.Skin] = skin;
        }
        
        if (Ball != null && Ball.ID != string.Empty)
        {
            mannequin[ArticleType.Ball] = Ball;
        }
        
        if (Face != null && Face.ID != string.Empty)
        {
            mannequin[ArticleType.Face] = Face;
        }

    }

	/// <summary>
	/// Assigns nothing to the mannequin and calls Apply on the articles already in its slots. The
	/// outfit's own slots only decide which mannequin slots are touched, so those mannequin slots
	/// must already be filled, normally by WearOutfit.
	/// </summary>
	public void ReCustomizeOutfit(Mannequin mannequin, bool updateJerseyText = true)
	{
      
        if (shirt != null && shirt.ID != string.Empty)
        {
			
            mannequin[ArticleType.Shirt].Apply();
			if(updateJerseyText)
			{
				JerseyManager.SetJerseyTexture((Shirt)mannequin[ArticleType.Shirt]);
			}
			
        }

        if (shorts != null && shorts.ID != string.Empty)
        {
            mannequin[ArticleType.Shorts].Apply();
        }

        if (socks != null && socks.ID != string.Empty)
        {
            mannequin[ArticleType.Socks].Apply();
        }

        if (shoes != null && shoes.ID != string.Empty)
        {
            mannequin[ArticleType.Shoes].Apply();
        }

        if (hair != null && hair.ID != string.Empty)
        {
            mannequin[ArticleType.Hair].Apply();
        }

        if (skin != null && skin.ID != string.Empty)
        {
            mannequin[ArticleType.Skin].Apply();
        }
        
        if (Ball != null && Ball.ID != string.Empty)
        {
            mannequin[ArticleType.Ball].Apply();
        }
        
		if(Face != null && Face.ID != string.Empty)
		{
			mannequin[ArticleType.Face].Apply();
		}
	}

    /// <summary>
    /// Compares slot IDs for shorts, socks, shoes, hair, skin and Ball only; shirt and Face are not
    /// checked. An outfit slot with an empty ID matches anything the mannequin wears there, so an
    /// outfit with all six of those IDs empty always returns true.
    /// </summary>
    public bool IsWearingOutfit(Mannequin mannequin)
    {
        if (this.shorts.ID != string.Empty && mannequin[ArticleType.Shorts].ID != this.shorts.ID)
        {
            return false;
        }

        if (this.socks.ID != string.Empty && mannequin[ArticleType.Socks].ID != this.socks.ID)
        {
            return false;
        }

        if (this.shoes.ID != string.Empty && mannequin[ArticleType.Shoes].ID != this.shoes.ID)
        {
            return false;
        }

        if (this.hair.ID != string.Empty && mannequin[ArticleType.Hair].ID != this.hair.ID)
        {
            return false;
        }

        if (this.skin.ID != string.Empty && mannequin[ArticleType.Skin].ID != this.skin.ID)
        {
            return false;
        }
        
        if (this.Ball.ID != string.Empty && mannequin[ArticleType.Ball].ID != this.Ball.ID)
        {
            return false;
        }

        return true;
       
    }

    /// <summary>
    /// Combines a slot match with ownership, so it returns false until Initialise has marked the
    /// outfit owned.
    /// </summary>
    public bool HasEquiptedOutfit(Mannequin mannequin)
    {
       
        return (this.IsWearingOutfit(mannequin) && this.isOwned);
       
    }
    
    void HandlePurchaseComplete(bool success, System.Action<bool> onComplete)
    {
        _purchaseCount++;
        
        if (_purchaseCount < GetOutfitIds().Length)
        {
            try
            {
                HandlePurchaseComplete(success, onComplete);
            }
            catch(System.Exception)
            {
               if (onComplete != null)
                    onComplete(false);   
                
                _purchaseCount = 0;
            }   
        }
        else
        {
            _purchaseCount = 0;
            
            if (onComplete != null)
                onComplete(true);
        }
    }
    
    /// <summary>
    /// Returns IDs in the fixed order shirt, shorts, socks, shoes, hair, skin, Ball, and leaves out
    /// empty ones and Face. Unlike WearOutfit, it does not check the slots for null first.
    /// </summary>
    public string[] GetOutfitIds()
    {
        System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();
        
        if (shirt.ID != string.Empty)
        {
            ids.Add(shirt.ID);
        }

        if (shorts.ID != string.Empty)
        {
            ids.Add(shorts.ID);
        }

        if (socks.ID != string.Empty)
        {
            ids.Add(socks.ID);
        }

        if (shoes.ID != string.Empty)
        {
            ids.Add(shoes.ID);
        }

        if (hair.ID != string.Empty)
        {
            ids.Add(hair.ID);
        }

        if (skin.ID != string.Empty)
        {
            ids.Add(skin.ID);
        }
        
        if (Ball.ID != string.Empty)
        {
            ids.Add(Ball.ID);
        }

        return ids.ToArray();
    }
    
    /// <summary>
    /// Gives the localized shirt description, or an empty string when there is no shirt object.
    /// </summary>
    public string Info
    {
        get
		{
            if (this.shirt != null)
            {
                return Localization.Get(this.shirt.description);
            }
            return string.Empty;
        }
    }
    
    /// <summary>
    /// Reports the backing ownership field directly, so the result shows false before Initialise
    /// has run.
    /// </summary>
    public override string ToString()
    {
        return "ID: " + this.ID + ", Name: " + this.name + ", IsLocked: " + this.locked + ", IsActive " + this.isActive + ", IsSale: " + this.isSale 
            + " IsOwned: " + this._isOwned + ", Cost: " + this._Cost +  ", Currency: " + pCurrencyType.ToString();
    }
}

public class Articles 
{
    public string _ArticleType;
    public string _ArticleID;
}
