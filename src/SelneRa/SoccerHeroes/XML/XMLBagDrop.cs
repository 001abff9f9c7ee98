/*
 * XML root BagDrops, with no namespace, holding one BagDrop element.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SelneRa.SoccerHeroes.XML
{
	[Serializable]
	[XmlRoot("BagDrops", Namespace = "")]
	public class XMLBagDrop
	{
		[XmlElement("BagDrop")]
		public Bag.BagDrop _Drop;
	}
}
