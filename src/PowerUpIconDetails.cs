/*
 * Serializable powerup records: a purchase option read from XML with its currency, cost, charges
 * and duration, and a type-to-sprite pairing.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class PowerUpCostDetail
{
    [XmlElement("CurrencyType")]
    public CurrencyType _CurrencyType;
    [XmlElement("Cost")]
    public int _Cost;

    [XmlElement("NumOfCharges")]
    public int _NumberOfCharges;

    [XmlElement("Duration")]
    public float _Duration;
}

[System.Serializable]
public class PowerUpIconDetail
{
    public PowerupType _Type;
    public string _SpriteName;
}
