/*
 * Per-powerup shop and booster settings read from XML, plus a usage counter kept only in memory.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;

[System.Serializable]
public class PowerUpUsageDetail
{
    [XmlElement("SpriteName")]
    public string _SpriteName;

    [XmlElement("PowerupType")]
    public PowerupType _Type = PowerupType.Undefined;

    [XmlElement("Description")]
    public string _Description;

    [XmlElement("PercentageIncreaseInStat")]
    public float _PercentageIncreaseInStat;

    /// <summary>
    /// With XmlElement on a list, each PowerUpCostDetail element sits directly under the parent,
    /// with no wrapping element.
    /// </summary>
    [XmlElement("PowerUpCostDetail")]
    public List<PowerUpCostDetail> _CostDetail;

    [XmlElement("ShowInShop")]
    public bool _ShowInShop = true;

    [XmlElement("IsActiveBooster")]
    public bool _IsActiveBooster = true;
    /// <summary>
    /// Private and unattributed, so XmlSerializer skips it; it starts at 0 and changes only through
    /// PowerUpUsed and ResetUses.
    /// </summary>
    private int mUsed = 0;

    public void PowerUpUsed()
    {
        mUsed++;
    }

    public int GetUsedCount()
    {
        return mUsed;
    }

    public void ResetUses()
    {
        mUsed = 0;
    }
}
