using System;
using UnityEngine;
using SelneRa.SoccerHeroes.UI.Bag;

/// <summary>
/// The bag standing on a career level's tile: the saga bag that winning the level (_LevelIdx,
/// 0-based) gives. It looks opened-ready once the level is won; after the bag screen it opened is
/// closed it goes away and reports so, so that the tile's ball shows again.
/// </summary>
public class MapTileBagItem : MapClickableItem
{
    public event Action<MapTileBagItem> OnBagAnimOut;

    public int _LevelIdx;
    public UISprite _BagSprite;
    public GameObject _ReadyObject;

    string mBagID = string.Empty;

    public string pBagID
    {
        get { return mBagID; }
    }

    /// <summary>
    /// Shows the bag of that ID; no ID hides the item.
    /// </summary>
    public void UpdateBag(string inBagID)
    {
        mBagID = inBagID != null ? inBagID : string.Empty;
        if (_BagSprite != null)
        {
            _BagSprite.spriteName = mBagID;
        }
        gameObject.SetActive(!string.IsNullOrEmpty(mBagID));
    }

    /// <summary>
    /// Marks the bag as won (its level has been played).
    /// </summary>
    public void SetCurrentStandingLevel()
    {
        if (_ReadyObject != null)
        {
            _ReadyObject.SetActive(true);
        }
    }

    /// <summary>
    /// Takes the bag off the map when the bag screen it opened is closed.
    /// </summary>
    public void RegisterForBagScreenCloseEvent()
    {
        UiRewardsBagScreen.OnOpenBagPanelClosed -= HandleBagScreenClosed;
        UiRewardsBagScreen.OnOpenBagPanelClosed += HandleBagScreenClosed;
    }

    void HandleBagScreenClosed(string inBag)
    {
        UiRewardsBagScreen.OnOpenBagPanelClosed -= HandleBagScreenClosed;
        gameObject.SetActive(false);
        if (OnBagAnimOut != null)
        {
            OnBagAnimOut(this);
        }
    }

    void OnDestroy()
    {
        UiRewardsBagScreen.OnOpenBagPanelClosed -= HandleBagScreenClosed;
    }
}
