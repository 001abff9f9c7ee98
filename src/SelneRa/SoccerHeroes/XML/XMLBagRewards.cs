/*
 * XML root BagRewards wrapping one Rewards element, deserialized as Bag.Rewards.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SelneRa.SoccerHeroes.XML
{
	[Serializable]
	[XmlRoot("BagRewards", Namespace = "")]
	public class XMLBagRewards
	{
		//rewards
		[XmlElement("Rewards")]
		public Bag.Rewards _Rewards;
	}
}
