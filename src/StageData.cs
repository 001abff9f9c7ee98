using System;
using System.Xml.Serialization;

/// <summary>
/// A career stage as stage_unlock_data.xml describes it: its name on screen, the match balls it
/// takes to open its gate, the hard currency that opens it at once, and the picture of its city.
/// </summary>
[Serializable]
public class StageData
{
    /// <summary>
    /// The stage's enum name (Street, CityPlayground...).
    /// </summary>
    [XmlElement("ID")]
    public string _ID = string.Empty;

    [XmlElement("DisplayName")]
    public string _DisplayName = string.Empty;

    [XmlElement("RequiredBalls")]
    public int RequiredBalls;

    [XmlElement("HardCost")]
    public int hardCost;

    /// <summary>
    /// Path of the city picture shown on the gate; empty for none.
    /// </summary>
    [XmlElement("AssetPath")]
    public string _AssetPath = string.Empty;
}
