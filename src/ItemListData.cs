using System;

/// <summary>
/// A reward line of the match results: what was received and how much of it.
/// </summary>
[Serializable]
public class ItemListData
{
    public ItemListType itemType = ItemListType.NONE;
    public int quantity;

    public ItemListData()
    {
    }

    public ItemListData(ItemListType inType, int inQuantity)
    {
        itemType = inType;
        quantity = inQuantity;
    }
}
