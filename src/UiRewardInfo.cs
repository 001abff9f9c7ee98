/*
 * Widget holding an item sprite and an amount label for one reward.
 */
using UnityEngine;
using SelneRa;

public class UiRewardInfo : CGWidget
{
    public UISprite _ItemSprite;
    public UILabel _ItemAmount;
}
