/*
 * Holds bag drop tables read with XmlSerializer. Multiplayer drops are grouped by game mode and
 * then by tier, and each tier lists bags with a cost, a cooldown and a percentage chance. Saga
 * drops map a level number to a reward bag ID. Callers find a game with GetGame and a tier with
 * GetDrop, then pick a bag by ID or by a weighted roll; saga rewards are found by level alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace SelneRa.SoccerHeroes.XML.Bag
{
    public class BagDrop
    {
        [XmlElement(ElementName = "Multiplayer")]
        public Multiplayer _Multiplayer;

        [XmlElement(ElementName = "Saga")]
        public Saga _SagaDrop;

        public class Multiplayer
        {
            [XmlElement(ElementName = "Game")]
            public List<Game> _GameModes;

            /// <summary>
            /// List.Find returns null when no game mode has this exact ID, so the result needs a
            /// null check before GetDrop is called on it.
            /// </summary>
            public Game GetGame(string gameid)
            {
                return _GameModes.Find(x => x._GameID == gameid);
            }

            public class Game
            {
                [XmlElement(ElementName = "Drop")]
                public List<Drop> _Drop;

                [XmlElement(ElementName = "GameID")]
                public string _GameID = string.Empty;

                public Drop GetDrop(int tier)
                {
                    return _Drop.Find(x => x.Tier == tier);
                }
            }

            public class Drop
            {
                [XmlElement(ElementName = "Bag")]
                public List<Bag> _Bags;

                /// <summary>
                /// With no XmlElement attribute, XmlSerializer reads this field from an element
                /// named after it; -1 remains when that element is missing.
                /// </summary>
                public int Tier = -1;

                public override string ToString()
                {
                    return $"Tier: {Tier}\n\t\t" + string.Join("\n\t\t", _Bags.Select(x => x.ToString()).ToArray());
                }

                //Get Random Bag weighted by probability
                public Bag GetBagByChance()
                {
                    List<Bag> xmlBagData = _Bags;
                    // A lone bag is returned without a roll and without the 100 check below.
                    if (xmlBagData.Count == 1)
                        return xmlBagData[0];

                    int totalProbability = _Bags.Sum(x => x.Probability);
                    if (totalProbability != 100)
                        Debug.LogError("Multiplayer Drop: Check xml, total probability not matching to 100: \n\t\t" + ToString());

                    Bag gachaStats = null;
                    // The int overload of Range excludes its upper bound, so the roll is 1 to 100.
                    int randomPercentage = UnityEngine.Random.Range(1, 101);
                    int currentProbability = 0;
                    // Bags are walked from the lowest chance up, adding each chance to a running
                    // total, and the first bag whose total reaches the roll wins. With chances 50,
                    // 20 and 30 the order is 20, 30, 50 and the totals are 20, 50, 100, so a roll
                    // of 35 picks the 30 bag.
                    List<Bag> sortByRate = xmlBagData.OrderBy(x => x.Probability).ToList();
                    foreach (var z in sortByRate)
                    {
                        int currentValue = currentProbability + z.Probability;
                        if (randomPercentage <= currentValue)
                        {
                            gachaStats = z;
                            break;
                        }
                        currentProbability = currentValue;
                    }
                    // Stays null when there are no bags, or when the chances add up to less than
                    // 100 and the roll lands above their total.
                    return gachaStats;
                }

                //Get Bag from Id
                public Bag GetBag(string ID)
                {
                    return _Bags.Find(p => p.ID == ID);
                }

                public class Bag
                {
                    public string ID;
                    public int Cost;

                    //Sum over all bags of a drop should make 100
                    public int Probability;
                    public float CoolDownSec;

                    //Multiplayer Only
                    public int CostDropPerHour;

                    public override string ToString()
                    {
                        return $"ID: {ID},\tCost: {Cost},\tProbility: {Probability},\tCoolDown: {CoolDownSec} Sec ";
                    }

                    public Bag Clone()
                    {
                        // Shallow copy; each field is a value type or a string, so changing the
                        // copy leaves the original as it was.
                        return (Bag)MemberwiseClone();
                    }
                }
            }
        }

        public class Saga
        {
            [XmlElement(ElementName = "Drop")]
            public List<Drop> _Drop;

            public string GetBagFor(int levelNo)
            {
                // Null when no saga drop has this level number.
                var val = _Drop.Find(x => x.LevelNo == levelNo);
                return val == null ? null : val.RewardBagID;
            }

            // XmlSerializer needs a type name of its own: Multiplayer.Drop is also "Drop".
            [XmlType("SagaDrop")]
            public class Drop : DropBase
            {
                public int LevelNo = -1;
            }
        }

        public class DropBase
        {
            [XmlElement(ElementName = "BagID")]
            public string RewardBagID;
        }
    }
}
