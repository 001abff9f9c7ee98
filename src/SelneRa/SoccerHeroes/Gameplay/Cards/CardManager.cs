using SelneRa.SoccerHeroes.ItemsHistory;
using BRADADEX.WebService;
using UnityEngine;

namespace SelneRa.SoccerHeroes.Gameplay.Cards
{
	public class CardManager
	{
		private const string mCardPrefix = "Card_";

		/// <summary>
		/// Adds cards to the owned cards of player up to needed amount, adds the item to owned items list if max
		/// </summary>
		public static void AddQuanitityForItem(string ID, int cardsAmount)
		{
			var lOwnedCardsAmount = GetOwnedForItem(ID);

			var lMaxQuantity = GetRequiredQuantityForItem(ID);
			
			var lCardsToFill = lMaxQuantity - lOwnedCardsAmount;
			
			if (lCardsToFill > 0)
			{
				CGItemsHistoryManager.AddItem("IH_BallCards",ID,cardsAmount);
				if (cardsAmount > lCardsToFill)
				{
					cardsAmount = lCardsToFill;
					Log($"Tried to add cards {cardsAmount} more than the difference {lCardsToFill}, clamping the amount to the difference");
				}
				SetQuantityForItem(ID, lOwnedCardsAmount + cardsAmount);
			}
			else
				AddToOwnedItems(ID);
			
			UserData.Save();
		}

		static void AddToOwnedItems(string ID)
		{
			Log($"Player has all the required cards for item, adding item to owned list {ID}");
		}

		public static int GetRequiredQuantityForItem(string ID)
		{
			var lItemData = GetItem(ID);
			
			return lItemData != null ? 0 : 3;
		}

		public static int GetOwnedForItem(string ID)
		{
			var lOwnedCardsAmount = 0;

			var lKey = GetKey(ID);
			if (UserData.pInstance != null && UserData.pInstance.PlayerOwnedItems.ContainsKey(lKey))
				int.TryParse(UserData.pInstance.PlayerOwnedItems[lKey], out lOwnedCardsAmount);

			return lOwnedCardsAmount;
		}

		public static int GetRemainingQuantityForItem(string ID)
		{
			return GetRequiredQuantityForItem(ID) - GetOwnedForItem(ID);
		}

		static void SetQuantityForItem(string ID, int cardsAmount)
		{
			var lKey = GetKey(ID);
			
			Log("Adding " + cardsAmount + " card/cards for "+ lKey + " to owned list.");
			if (UserData.pInstance.PlayerOwnedItems.ContainsKey(lKey))
			{
				var lCardsOwned = 0;
				int.TryParse(UserData.pInstance.PlayerOwnedItems[lKey], out lCardsOwned);
				lCardsOwned = cardsAmount;
				UserData.pInstance.PlayerOwnedItems[lKey] = lCardsOwned.ToString();
			}
			else
			{
				UserData.pInstance.PlayerOwnedItems.Add(lKey, cardsAmount.ToString());
			}
		}

		static GameItem GetItem(string ID)
		{
			GameItem lItemData = null;

			if (lItemData == null)
				LogError("Cant fetch item for ID -> " + ID);
			
			return lItemData;
		}

		static string GetKey(string ID)
		{
			return mCardPrefix + ID;
		}

		static void Log(string inMessage)
		{
			#if UNITY_EDITOR
			    if (CGDebug.CanLog(CGDebug.Mask.Gameplay))
			        Debug.Log("Card Manager: " + inMessage);
			#endif
		}

		static void LogError(string inMessage)
		{
			#if UNITY_EDITOR
			    if (CGDebug.CanLog(CGDebug.Mask.Gameplay))
			        Debug.LogError("Card Manager: " + inMessage);
			#endif
		}
	}
}
