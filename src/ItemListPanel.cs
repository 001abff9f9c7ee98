using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of rewards of the match results: one slot (a copy of _SlotTemplate under _Grid) per
/// reward line.
/// </summary>
public class ItemListPanel : MonoBehaviour
{
    public ItemListSlot _SlotTemplate;
    public UIGrid _Grid;

    private readonly List<ItemListSlot> mSlots = new List<ItemListSlot>();

    /// <summary>
    /// Shows inData, one slot per line; slots left over from a longer list are hidden.
    /// </summary>
    public void SetDataList(List<ItemListData> inData)
    {
        int count = inData != null ? inData.Count : 0;
        Transform parent = _Grid != null ? _Grid.transform : transform;

        for (int i = 0; i < count; i++)
        {
            if (i >= mSlots.Count)
            {
                if (_SlotTemplate == null)
                    break;
                GameObject copy = Instantiate(_SlotTemplate.gameObject, parent);
                mSlots.Add(copy.GetComponent<ItemListSlot>());
            }

            ItemListSlot slot = mSlots[i];
            if (slot != null)
            {
                slot.gameObject.SetActive(true);
                slot.SetData(inData[i]);
            }
        }

        for (int i = count; i < mSlots.Count; i++)
        {
            if (mSlots[i] != null)
                mSlots[i].gameObject.SetActive(false);
        }

        if (_Grid != null)
            _Grid.Reposition();
    }
}
