using System;
using System.Collections.Generic;
using BRADADEX;
using BRADADEX.WebService;

/// <summary>
/// What the player had when the screens last caught up: the two balances and the count owned of
/// each item. The top bar counts up from it to the new values, and the bag screens show the
/// cards gained against it. Items the player got and has not looked at yet are kept in the
/// "new item" list in PlayerPrefs.
/// </summary>
public class PreviousPlayerData
{
	public const string NEW_ITEM_KEY = "new_item_key";

	public int softCurrency { get; private set; }
	public int hardCurrency { get; private set; }

	/// <summary>
	/// Count owned, by item id.
	/// </summary>
	public Dictionary<string, int> inventoryitems { get; private set; }

	/// <summary>
	/// Told after the snapshot or an item count changed.
	/// </summary>
	public event Action OnPreviousPlayerDataUpdated;

	/// <summary>
	/// Told after an item left the new-item list.
	/// </summary>
	public event Action OnNewItemRemovedFromPref;

	public PreviousPlayerData(int softCurrency, int hardCurrency, int vipPoints, Dictionary<string, LocalPlayerData.InventoryEntry> inventory, int energy)
	{
		SetData(softCurrency, hardCurrency, vipPoints, inventory, energy);
	}

	/// <summary>
	/// Takes a new snapshot of the player.
	/// </summary>
	public void UpdateData(int softCurrency, int hardCurrency, int vipPoints, Dictionary<string, LocalPlayerData.InventoryEntry> inventory, int energy)
	{
		SetData(softCurrency, hardCurrency, vipPoints, inventory, energy);

		if (OnPreviousPlayerDataUpdated != null)
			OnPreviousPlayerDataUpdated();
	}

	/// <summary>
	/// Sets the count owned of an item once the screens showed it; an item not owned before goes
	/// on the new-item list.
	/// </summary>
	public void AddItem(string itemId, int count)
	{
		if (!inventoryitems.ContainsKey(itemId))
		{
			List<string> newItems = new List<string>(StringArrayPlayerPrefs.GetStringArray(NEW_ITEM_KEY));
			if (!newItems.Contains(itemId))
			{
				newItems.Add(itemId);
				StringArrayPlayerPrefs.SetStringArray(NEW_ITEM_KEY, newItems.ToArray());
			}
		}

		inventoryitems[itemId] = count;

		if (OnPreviousPlayerDataUpdated != null)
			OnPreviousPlayerDataUpdated();
	}

	/// <summary>
	/// Takes an item off the new-item list once the player looked at it.
	/// </summary>
	public void RemoveItemFromFromPref(string itemId)
	{
		List<string> newItems = new List<string>(StringArrayPlayerPrefs.GetStringArray(NEW_ITEM_KEY));
		if (newItems.Remove(itemId))
		{
			StringArrayPlayerPrefs.SetStringArray(NEW_ITEM_KEY, newItems.ToArray());

			if (OnNewItemRemovedFromPref != null)
				OnNewItemRemovedFromPref();
		}
	}

	void SetData(int softCurrency, int hardCurrency, int vipPoints, Dictionary<string, LocalPlayerData.InventoryEntry> inventory, int energy)
	{
		this.softCurrency = softCurrency;
		this.hardCurrency = hardCurrency;

		inventoryitems = new Dictionary<string, int>();
		if (inventory != null)
		{
			foreach (KeyValuePair<string, LocalPlayerData.InventoryEntry> pair in inventory)
			{
				inventoryitems[pair.Key] = pair.Value.owned;
			}
		}
	}
}
