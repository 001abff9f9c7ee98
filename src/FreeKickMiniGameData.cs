/*
 * Holds XML-serializable settings for the free-kick mini game. The root holds a consolation
 * percentage, a retry cost, a list of continue costs and a list of cards. Each card holds stage
 * entries made of a probability list, a reward amount, a currency type and a subtype.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class MiniGameStageData
{
    /// <summary>
    /// XmlElement on a list makes each item a repeated sibling element with no wrapper element.
    /// </summary>
    [XmlElement("Probability")]
    public List<int> Probability;

    [XmlElement("Reward")]
    public int Reward;

    [XmlElement("Type")]
    public CurrencyType Type;

    [XmlElement("SubType")]
    public String SubType;
}

[System.Serializable]
public class MiniGameRewardData
{
    [XmlElement("MiniGameStageData")]
    public List<MiniGameStageData> StageData;
}

[System.Serializable]
public class MiniGameContinueCost
{
    public int Cost;
    public CurrencyType CurrencyType;
}

[System.Serializable]
[XmlRoot("FreeKickMiniGameData")]
public class FreeKickMiniGameData
{
    public float ConsolationPrecentage;
    public int RetryCost;

    [XmlElement("ContinueCost")]
    public List<MiniGameContinueCost> ContinueCost;

    [XmlElement("MiniGameCard")]
    public List<MiniGameRewardData> MiniGameCard;
}
