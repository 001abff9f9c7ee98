using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Explicit values keep stored and serialized numbers stable, so don't renumber them. Undefined (0)
/// is the default of unset fields.
/// </summary>
public enum PowerupType
{
    Undefined = 0,
    Stamina = 1,
    Strength = 2,
    Happiness = 3,
    EnergyRefill = 4,
    SecureOrb = 5
}

[System.Serializable]
public class PowerUpCostDetail
{
    [XmlElement("CurrencyType")]
    public CurrencyType _CurrencyType;
    [XmlElement("Cost")]
    public int _Cost;

    /// <summary>
    /// Number of uses bought per purchase.
    /// </summary>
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
