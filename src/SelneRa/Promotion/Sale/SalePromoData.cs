/*
 * XML root that gathers every SalePromoItem element into one array of offers.
 */
using System;
using System.Xml.Serialization;

namespace SelneRa.Promotion.Sale
{
	[Serializable]
	[XmlRoot(ElementName = "SalePromoData", Namespace = "")]
	public class SalePromoData
	{
		[XmlElement(ElementName = "SalePromoItem")]
		public SalePromoItemData[] Items;
	};
}
