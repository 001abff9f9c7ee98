/*
 * XML root BagRuleSet, with no namespace, wrapping one ProbabilityRules element as
 * Bag.ProbabilityRule.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SelneRa.SoccerHeroes.XML
{
	[Serializable]
	[XmlRoot("BagRuleSet", Namespace = "")]
	public class XMLBagRules
	{
		//probability rules
		[XmlElement("ProbabilityRules")]
		public Bag.ProbabilityRule _Rules;
	}
}
