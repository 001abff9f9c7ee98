using System.Collections.Generic;
using System.Reflection;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.BagSlot;
using SelneRa.SoccerHeroes.ItemsHistory;
using SelneRa.SoccerHeroes.UI.Bag;
using SelneRa.UI.Locker.Customisation;
using UnityEngine;

namespace Host
{
	public static partial class Boot
	{
		/// <summary>The store's, the inventory's and the locker room's scene objects: the sections the store and the
		/// inventory switch off as a whole, the store's offers and currency effects, and the card templates' settings.</summary>
		static partial void AddStore(SceneWiring.Scene scene)
		{
			UiMainMenu menu = Added<UiMainMenu>(scene);
			UIStore store = menu._Store;
			// The store's sections are laid out in its table: first the starter pack's, which the store hides when
			// there is no offer, then the special offers it clones from its template.
			store._ParentTable = scene.Add<UITable>("ParentTable", store.transform);
			Transform starterPack = scene.Add<Transform>("StarterPack", store._ParentTable.transform);
			store._StarterPackOffer = StoreOffer(scene, "StarterPackOffer", starterPack, store._CardPrefab);
			store._SpecialOffer = StoreOffer(scene, "SpecialOffer", store.transform, store._CardPrefab);
			store._SpecialOffer.gameObject.SetActive(false);
			store._GoldPartilce = StoreParticles(scene, "GoldParticle", store.transform);
			store._CashParticle = StoreParticles(scene, "CashParticle", store.transform);
			// The top bar's own coin and cash effects (a field of the type would link the store's).
			UiTopBar topBar = Added<UiTopBar>(scene);
			topBar._CoinParticle = StoreParticles(scene, "CoinParticle", topBar.transform);
			topBar._CashParticle = StoreParticles(scene, "CashParticle", topBar.transform);
			StoreCardSettings(store._CardPrefab);
			// The locked balls sit in a section of their own, which the inventory hides when every ball is owned.
			menu._Inventory._LockedGrid = scene.Add<UIGrid>("LockedGrid", scene.Add<Transform>("Locked", menu._Inventory.transform));
			StoreCardSettings(menu._Inventory._CardPrefab);

			// The locker room's screen: its item list fills itself with clones of a slot template.
			LockerRoomPanel locker = menu._LockerRoomPanel = scene.Add<LockerRoomPanel>("LockerRoomPanel", menu.transform);
			locker.itemPanel = scene.Add<ItemPanel>("ItemPanel", locker.transform);
			ItemSlot slot = scene.Add<ItemSlot>("ItemSlot", locker.itemPanel.transform);
			slot.gameObject.AddComponent<BoxCollider>();
			locker.itemPanel.itemSlotPrefab = slot.gameObject;

			// Bags: the open-bag screen's controller, the bag slots and the history of the items they gave.
			scene.Add<UIBagController>("UIBagController");
			scene.Add<BagSlotsManager>("BagSlotsManager");
			scene.Add<CGItemsHistoryManager>("CGItemsHistoryManager");
			// The purchase panel's loader: it loads the panel on the first request (its field stays empty).
			scene.Add<PurchaseManager>("PurchaseManager", null, 0);
			// Ads: the providers are set up with the main scene; a rewarded video's wait runs on the coroutine manager.
			scene.Add<CoroutineManager>("CoroutineManager");
			CGAdManager.Init();
		}

		/// <summary>An offer panel in the store: its rewards are cards like the store's, its buy button sits in a
		/// container, and its panel animation has the default clip the offer aims at its marker.</summary>
		static Offerpopup StoreOffer(SceneWiring.Scene scene, string name, Transform parent, UICard card)
		{
			Offerpopup offer = scene.Add<Offerpopup>(name, parent);
			offer._CardPrefab = card;
			// Its buy button, which a bought offer switches off.
			offer._ContainerPurchaseButtonWidget = scene.Add<UIWidget>("Buy", offer.transform);
			scene.Add<UIButton>("Button", offer._ContainerPurchaseButtonWidget.transform);
			UiAnim anim = scene.Add<UiAnim>("Anim", offer.transform);
			anim._DefaultAnim = "Out";
			anim._Anims = new List<AnimBase> { new AnimBase { _Name = "Out" } };
			typeof(Offerpopup).GetField("anim3D", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(offer, anim);
			return offer;
		}

		/// <summary>A coin or cash effect: the particle system whose lifetime times the balance's count-up.</summary>
		static ParticleFlow StoreParticles(SceneWiring.Scene scene, string name, Transform parent)
		{
			ParticleFlow flow = scene.Add<ParticleFlow>(name, parent);
			flow.gameObject.AddComponent<ParticleSystem>();
			return flow;
		}

		/// <summary>What the cards of the catalogue show, by kind: currency packs, bags and deals a price and a purchase
		/// button, owned balls their level and their progress to the next.</summary>
		static void StoreCardSettings(UICard template)
		{
			foreach (UICard.CardData data in template._CardData)
			{
				data._ScaleValue = 1f;
				switch (data._Name)
				{
					case UICard.CardName.OFFER:
						data._NoOfCard = true;
						break;
					case UICard.CardName.CURRENCY:
					case UICard.CardName.STOREGACHA:
						data._NoOfCard = true;
						data._ShowCoinIcon = true;
						data._ShowPurchaseButton = true;
						break;
					case UICard.CardName.STOREDEALS:
						data._NoOfCard = true;
						data._ShowPurchaseButton = true;
						data._ShowCardName = true;
						break;
					case UICard.CardName.BALLCOLLECTION:
					case UICard.CardName.BALLLOADOUT:
					case UICard.CardName.LOCKEDBALLS:
						data._CardLevelBadge = true;
						data._CardProgress = true;
						data._ShowCardName = true;
						break;
				}
			}
		}
	}
}
