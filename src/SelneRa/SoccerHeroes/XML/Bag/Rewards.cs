using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace SelneRa.SoccerHeroes.XML.Bag
{
	[Serializable]
	public class Rewards {
		
		[XmlElement("GroupUnlockOrder")]
		public GroupUnlockOrder _GroupUnlockOrder;

		[XmlElement("Item")]
		public List<Item> _Items;
		
		[XmlIgnore]
		public List<string> pUnlockOrder => _GroupUnlockOrder._Group;
	
		public class GroupUnlockOrder
		{
			[XmlElement("Group")]
			public List<string> _Group;
		}
	

	    #region Getter
	    //Returns items in a group (if it is default, returns all items in group, else with specific group only)
	    public List<Item> GetItemsInGroup(string bagID, string group, Item.Type type, int tier = -1)
	    {
	        List<Item> lItems = GetItemsInTier(bagID, type, tier);

	        if(group != "Default")
	        {
	        	lItems = lItems.FindAll(x => x.Group == group);
	        }
	        
	        if(lItems == null)
	        {
	            lItems = new List<Item>();
	            LogError(string.Format(" No Category {0} items found, returning default", group));
	        }

	        return lItems;
	    }

	    //items for a given type
	    public List<Item> GetItemsOfType(string bagID, Item.Type type)
	    {
	        List<Item> lItems = GetItemsInBag(bagID).FindAll(x => x._Type == type);
	        
	        if(lItems == null)
	        {
	            lItems = new List<Item>();
	            LogError(string.Format(" No Type {0} items found, returning default", type));
	        }
	        return lItems;
	    }

	    List<Item> GetItemsInTier(string bagID, Item.Type type, int tier)
	    {
	        List<Item> lItems = GetItemsOfType(bagID, type);

	        if(tier != -1)
	        {
	            lItems = lItems.FindAll(x => x.Tier == tier);
	        }
	        
	        if(lItems == null)
	        {
	            lItems = new List<Item>();
	            LogError(string.Format(" No Tier {0} items found, returning default", tier));
	        }

	        return lItems;
	    }

	    List<Item> GetItemsInBag(string bagID)
	    {
	        List<Item> lItems = _Items.FindAll(x => x.BagID == bagID);

	        if(lItems == null)
	        {
	            lItems = new List<Item>();
	            LogError(string.Format(" BagID {0} not found, returning default", bagID));
	        }
	        return lItems;
	    }
	    #endregion

	    #region Log
	    void LogError(string message,  CGDebug.Mask mask = CGDebug.Mask.Gameplay)
	    {
	        #if UNITY_EDITOR
	        if (CGDebug.CanLog(mask, true))
	            Debug.LogError("<b><color=#DC7633FF>Bag Reward Log:</color></b> " + message);
	        #endif
	    }

	    void Log(string message, CGDebug.Mask mask = CGDebug.Mask.None)
	    {
	        #if UNITY_EDITOR
	        if (CGDebug.CanLog(mask, true))
	            Debug.Log("<b><color=#DC7633FF>Bag Reward Log:</color></b> " + message);
	        #endif
	    }
	    #endregion


		public class Item {

	        //this is required
	        public string ID;
	        public string BagID;

	        //reward type
		    public enum Type {
		        Gold,
		        Energy,
		        Cash,
		        Booster,
		        BallCard,
		        AvatarItem
		    }
			[XmlElement("Type")]
		    public Type _Type;

		    //category of this item
			public string Group = "Default";

			//tier of this item
			public int Tier = -1;

	        //For codeless assignments
	        public Item() {}
	        public Item(string id, Type type)
	        {
	            ID = id;
	            _Type = type;
	        }

			public override string ToString()
	        {
	            return "Item ID: "+ID + " Type: "+ _Type + " BagID: "+ BagID + " Group: " + Group + " Tier: " + Tier;
	        }
		}
		
	}
}
