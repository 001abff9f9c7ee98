/*
 * XML root for booster settings; CountDownHoldTime stays 10 when its element is absent.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("BoosterPricingData")]
public class BoosterPricingData
{
    [XmlElement("BoosterData")]
    public List<PowerUpUsageDetail> _BoosterData;

    [XmlElement("CountDownHoldTime")]
    public float _CountDownHoldTime = 10;
}
