using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SelneRa.SoccerHeroes.XML.Bag
{
	[Serializable]
	public class ProbabilityRule {

		[XmlElement("Rule")]
		public List<Rule> _Items;
	

	    #region Getter
	    public Rule Get(string key)
	    {
	        Rule lItem = _Items.Find(x => x.Key == key);

	        if(lItem == null)
	        {
	            LogError(" No Rule for key "+key+ " found, returning default");
	        }

	        return lItem;
	    }
	    #endregion

	    #region Log
	    static void Log(string message, CGDebug.Mask mask = CGDebug.Mask.Gameplay)
	    {
	        #if UNITY_EDITOR
	        if (CGDebug.CanLog(mask, true))
	            Debug.Log("<b><color=#DC7633FF>Bag Rule Log:</color></b> " + message);
	        #endif
	    }

	    static void LogError(string message,  CGDebug.Mask mask = CGDebug.Mask.Gameplay)
	    {
	        #if UNITY_EDITOR
	        if (CGDebug.CanLog(mask, true))
	            Debug.LogError("<b><color=#DC7633FF>Bag Rule Log:</color></b> " + message);
	        #endif
	    }
	    #endregion

		public class Rule
		{
	
			//rule key
			public string Key;

			[XmlElement("Declaration")]
			public Declaration _Declaration;

			//probabilities for types of rewards (energy etc)
			[XmlElement("TypeProbability")]
			public TypeProbability _TypeProbability;

	        public class Declaration
	        {
	            //details of each bag
	            [XmlElement("Bag")]
	            public List<Bag> _Bags;

	            public Bag GetBag(string BagID)
	            {
	                Bag lBag = _Bags.Find(x => x.ID == BagID);
	                
	                if(lBag == null)
	                {
	                    lBag = new Bag();
	                    LogError("Bag Declaration Log: Declaration for bag id: " + BagID + " not found, returning default");
	                }

	                return lBag;
	            }

	            public class Bag
	            {
	                public string ID;
	                public string Name;
	                public int MinQuantity;
	                public int MaxQuantity;
	                public int Cost;

	                public string GetName()
	                {
	                    return string.IsNullOrEmpty(Name) ? ID : Name;
	                }
	            }
	        }

	        public class TypeProbability
	        {
	            [XmlElement("ItemType")]
	            public List<ItemType> _Items;

	            // Returns list of guaranteed type items
	            public List<ItemType> GetGuarantiedItemTypes(string BagID)
	            {
	                return GetItemTypesInBag(BagID).FindAll(x => x._Probabilty == -1);
	            }
	            
	            //Performs dynamic probability calculation
	            //Ignores items types with -1 as they are guaranteeds
	            public ItemType GetItemTypeByChance(string BagID)
	            {
	                //get the item types
	                List<ItemType> lItems = GetItemTypesInBag(BagID);

	                //remove the guaranteed ones as it is not applicable for this calc
	                lItems.RemoveAll(x => x._Probabilty == -1);

	                //init return item as null
	                ItemType lReturnItem = null;

	                //get a random value from 1-100
	                int lProb = UnityEngine.Random.Range(1,101);

	                //create a sum of the probabilities
	                int lProbCounter = 0;

	                //order by probability
	                foreach(ItemType item in lItems.OrderBy(x => x._Probabilty).ToList())
	                {
	                	int tempCounter = lProbCounter + item._Probabilty;
	                	
	                	//if the chance falls in the given range
	                	if(lProb <= tempCounter)
	                	{
	                		lReturnItem = item;
	                		break;
	                	}

	                	lProbCounter = tempCounter;
	                }

	                if(lReturnItem == null)
	                {
	                    LogError("Get ItemTypeByChance, item was not found for percentile: " + lProb + ". Check if all item types' overall probabilities add up to 100 in Bag: \"" + BagID + "\"");
	                }

	                return lReturnItem;
	            }

	            //Gets all item types in a bag
	            public List<ItemType> GetItemTypesInBag(string BagID)
	            {
	                List<ItemType> lItems = _Items.FindAll(x => x.BagID == BagID);
	                
	                if(lItems.Count == 0)
	                {
	                    throw new Exception("Bag Rewards Log: Item Types for bag id: " + BagID + " not found");
	                }

	                return lItems;
	            }

	            //Type probability declaration, type of reward && overall probability among other types, has another level of probabilties with its children
	            public class ItemType
	            {
	                public string BagID;

	                //The type of reward
	                [XmlElement("Type")]
	                public Rewards.Item.Type _Type;

	                //chance of committing to this type
	                [XmlElement("Probabilty")]
	                public int _Probabilty;

	                //List of probabilities for X quantity to be rewards
	                [XmlElement("QuantityProbability")]
	                public List<ProbableQuantity> _QuantityProbability;

	                [XmlElement("BorrowThreshold")]
	                public int _BorrowThreshold;


	                //Returns quantity based on probabilities
	                public int GetQuantityByChance()
	                {
	                    int lReturnValue = -1;

	                    int lRandom = -1;

	                    List<ProbableQuantity> lGuaranteed = _QuantityProbability.FindAll(x=>x.Probabilty == -1);

	                    if (lGuaranteed.Count != 0)
	                    {
	                        lRandom = UnityEngine.Random.Range(0, lGuaranteed.Count);
	                        lReturnValue = lGuaranteed[lRandom].Quantity;
	                    }
	                    else
	                    {
	                        lRandom = UnityEngine.Random.Range(1, 101);
	                        int lValue = 0;
	                        foreach (ProbableQuantity item in _QuantityProbability.OrderBy(x=>x.Probabilty).ToList())
	                        {
	                            int tempValue = lValue + item.Probabilty;
	                            if (lRandom <= tempValue)
	                            {
	                                lReturnValue = item.Quantity;
	                                break;
	                            }

	                            lValue = tempValue;
	                        }
	                    }

	                    return lReturnValue;
	                }

	                public override string ToString()
	                {
	                    return "Type: "+ _Type + ", BagID: "+ BagID + ", Probability: "+ _Probabilty;
	                }

	                public string ToStringFull()
	                {
	                    return ToString() + "\n\t\tBorrow Threshold\t"+ _BorrowThreshold + ", \n\t\tQuantity Probability:\t" + string.Join(",\n\t\t\t\t\t",_QuantityProbability.Select(x=>x.ToString()).ToArray());
	                }

	                public class ProbableQuantity
	                {
	                    public int Quantity;
	                    
	                    public int Probabilty = -1;

	                    public override string ToString()
	                    {
	                        return "Quantity: "+ Quantity + " Probability: "+ Probabilty;
	                    }
	                }
	            }
	        }
		}
	}
}
