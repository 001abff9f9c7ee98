using System;
using UnityEngine;

/// <summary>
/// One reward line of the match results list. OnRewardClicked is raised when a reward line is
/// tapped.
/// </summary>
public class ItemListSlot : MonoBehaviour
{
    public static event Action OnRewardClicked;

    public CGWidget _Widget;

    private ItemListData mData;

    public ItemListData pData
    {
        get { return mData; }
    }

    public void SetData(ItemListData inData)
    {
        mData = inData;
        if (_Widget != null && inData != null)
        {
            _Widget.SetText(inData.quantity.ToString(), true);
        }
    }

    /// <summary>
    /// The line's click handler.
    /// </summary>
    public void OnClick()
    {
        if (OnRewardClicked != null)
            OnRewardClicked();
    }
}
