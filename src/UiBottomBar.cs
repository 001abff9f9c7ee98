/*
 * Runs the main menu's bottom navigation bar: its buttons switch the main menu screen, and each
 * screen change plays a sound and fires a matching animator trigger. It also keeps two badges
 * current, one for balls that can be upgraded or are newly saved and one for other newly saved
 * items. The new-item IDs live in a PlayerPrefs string array. Rewards, config load, upgrades, tab
 * deselection, screen changes and enabling all call SetNumberOfBallCountReadyForUpgrade to recount
 * both badges.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BRADADEX;
using BRADADEX.WebService;
using SelneRa;
using static SelneRa.UI.CGUiUtility;
using SelneRa.SoccerHeroes.Gameplay.Avatar;

public class UiBottomBar : GuiSingleton<UiBottomBar>
{

	/// <summary>
	/// Raised at the end of every badge recount.
	/// </summary>
	public static event System.Action OnNewItemSaved;
	public MainScreen	_MainScreen;
	public UISprite _BallNotification;
	public UISprite _LockeroomNotification;
	public string _SwitchScreen;

	[Range(0.0f, 1.0f)]
	public float _SwitchScreenVolume;
	public GameObject inputBlocker;

	protected override void Awake()
	{
		base.Awake();

		Singleton<TutorialManager>.Instance.OnTutorialFinsihed += HandleOnTutorialFinished;
		this.transform.localPosition = showPosition;

		GSConfiguration.AddConfigLoadedListener(OnConfigLoaded);
		UIBallDetailPopup.OnUpgradeClicked += OnBallUpgraded;
	}

	void Start()
	{
		GuiSingleton<UiMainMenu>.Instance.OnScreenChanged += OnMainMenuScreenChanged;
		UserData.pInstance.OnRewardAdded += SetNumberOfBallCountReadyForUpgrade;
		UserData.pPreviousPlayerData.OnPreviousPlayerDataUpdated += SetNumberOfBallCountReadyForUpgrade;
		UserData.pPreviousPlayerData.OnNewItemRemovedFromPref += SetNumberOfBallCountReadyForUpgrade;
		GuiSingleton<UiMainMenu>.Instance._LockerRoomPanel.OnDeselectingArticleTab += OnArticleTabDeselected;
		UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;
	}

	/// <summary>
	/// Clears the stored new-item list, recounts, and unsubscribes, so this runs for the first link
	/// event only.
	/// </summary>
	void OnFacebookLinkedWithGamesparks ()
	{
		PlayerPrefs.DeleteKey ("new_item_key");
		SetNumberOfBallCountReadyForUpgrade ();
		UserData.OnFacebookLinkedWithGamesparks -= OnFacebookLinkedWithGamesparks;
	}

	/// <summary>
	/// Drops from the stored new-item list every unlocked article of this type, limited to the
	/// subcategory unless it is None, and keeps the rest. For example stored {a, b, c} with a and c
	/// unlocked here leaves {b}.
	/// </summary>
	void OnArticleTabDeselected(ArticleType type, GameItem.Subcategory subcategory)
	{
		string[] newitems = BRADADEX.WebService.StringArrayPlayerPrefs.GetStringArray("new_item_key");
		var articles = LockerRoomLogic.articleCat[type];
		List<string> itemslist = new List<string>();
		for (int j = 0; j < articles.Length; j++)
		{
			if (articles[j].locked == false)
			{
				if (subcategory != GameItem.Subcategory.None)
				{
					if (articles[j].subCategory == subcategory)
						itemslist.Add(articles[j].ID);
				}
				else
					itemslist.Add(articles[j].ID);
			}
		}

		List<string> newitemslist = new List<string>();
		for (int j = 0; j < newitems.Length; j++)
		{
			// True here means the stored ID was not among the matching articles, so it is kept.
			bool found = true;
			foreach (string item in itemslist)
			{
				if (item == newitems[j])
				{
					found = false;
					break;
				}
			}
			if (found)
				newitemslist.Add(newitems[j]);
		}
		BRADADEX.WebService.StringArrayPlayerPrefs.SetStringArray("new_item_key", newitemslist.ToArray());
		SetNumberOfBallCountReadyForUpgrade();
	}

	private void OnConfigLoaded(Catalog catalog)
	{
		// No need to continue if we are unable to Get the GSConfigs.
		if (catalog == null)
			return;
		SetNumberOfBallCountReadyForUpgrade();
	}

	private void OnMainMenuScreenChanged(UiMainMenu.MainScreenType type)
	{
		SetNumberOfBallCountReadyForUpgrade();
		AudioController.PlaySFX(_SwitchScreen, false , "SFX", _SwitchScreenVolume);
		if (type == UiMainMenu.MainScreenType.MAINMENU)
		{
			_Animator.SetTrigger("S_Home");
		}
		else if (type == UiMainMenu.MainScreenType.INVENTORY)
		{
			_Animator.SetTrigger("S_BallS");
		}
		else if (type == UiMainMenu.MainScreenType.STORE)
		{
			_Animator.SetTrigger("S_Store");
		}
		else if (type == UiMainMenu.MainScreenType.LOCKERROOM)
		{
			_Animator.SetTrigger("S_Locker");
		}
		else if (type == UiMainMenu.MainScreenType.LEAGUE)
		{
			_Animator.SetTrigger("S_League");
		}
	}

	private void OnBallUpgraded(UICard card)
	{
		SetNumberOfBallCountReadyForUpgrade();
	}


	/// <summary>
	/// sets the notification of number of ball count ready for upgrade
	/// </summary>
	private void SetNumberOfBallCountReadyForUpgrade()
	{
		int ballCount = 0;
		foreach (string key in UserData.pPlayer.inventory.Keys)
		{
			LocalPlayerData.InventoryEntry entry = UserData.pPlayer.inventory[key];
			if (!string.IsNullOrEmpty(entry._id))
			{
				if (GSConfiguration.mCatalog.gameItems.ContainsKey(entry._id))
				{
					GameItem gameItem = GSConfiguration.mCatalog.gameItems[entry._id];
					if (gameItem.type == GameItem.ItemType.Ball)
					{
						// A ball counts when its owned copies divided by the quantity needed for
						// its next level is at least 1, for example 12 owned against 10 needed.
						bool canUpgrade = (entry.owned / GSEquipment.GetReqQuantityToUpgrade(gameItem.upgradePath, entry.level,
						   GSConfiguration.mCatalog)) >= 1;
						if (canUpgrade)
						{
							ballCount++;
						}
					}
				}
			}
		}

		string[] newBals = BRADADEX.WebService.StringArrayPlayerPrefs.GetStringArray("new_item_key");
		int number = 0;
		// Counts stored new-item IDs that are balls in the catalog; an ID repeated in the stored
		// list counts each time.
		foreach (string key in GSConfiguration.mCatalog.gameItems.Keys)
		{
			GameItem gameItem = GSConfiguration.mCatalog.gameItems[key];
			if (gameItem.type == GameItem.ItemType.Ball)
			{
				for (int i = 0; i < newBals.Length; i++)
				{
					if (gameItem._id == newBals[i])
						number++;
				}
			}
		}
		ballCount += number;
		// Update the ball notification.
		_BallNotification.gameObject.SetActive(ballCount != 0);
		_BallNotification.GetComponentInChildren<UILabel>(true).text = ballCount.ToString();

		// New IDs that are not balls go to the locker room badge; for example 5 stored IDs of
		// which 2 are balls add 2 to the ball badge and show 3 on the locker badge.
		_LockeroomNotification.gameObject.SetActive(newBals.Length - number != 0);
		_LockeroomNotification.GetComponentInChildren<UILabel>(true).text = (newBals.Length - number).ToString();
		if (OnNewItemSaved != null)
		{
			OnNewItemSaved.Invoke();
		}
	}

	void OnEnable()
	{
		RefreshItemsHistoryCount();
	}

	void ShowLockerRoom(GuiPanel panel)
	{
		// Removes itself from OnDidHide before acting, so it runs only once per subscription.
		OnDidHide -= ShowLockerRoom;
		AvatarManager.pCurrentPlayer.gameObject.SetActive(false);
		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialIntroduceLockerRoom"))
		{
			Data.Persistent.MarkTutorialComplete("TutorialIntroduceLockerRoom", false);
		}
		BullyFSM.pInstance.ChangeState("Locker Room");
	}

	/// <summary>
	/// Does nothing when no instance exists yet.
	/// </summary>
	public static void RefreshItemsHistoryCount()
	{
		if (HasInstance())
		{
			Instance.SetNumberOfBallCountReadyForUpgrade();
		}
	}

	private void HandleOnTutorialFinished(Tutorial inTutorial)
	{
		// Opens the locker room once the tutorial that points to it finishes, then stops
		// listening.
		if (inTutorial.name == "Tut_GoToLockerRoom")
		{
			OnClickLockerRoom();
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= HandleOnTutorialFinished;
		}
	}

	public override void Show(bool animate = true)
	{
		// Always shows without the base animation; the entry animation comes from the In trigger
		// set in OnShown.
		base.Show(false);
	}

	protected override void OnShown()
	{
		base.OnShown ();
		_Animator.SetTrigger ("In");
	}

	public void OnClickStore()
	{
		GuiSingleton<UiMainMenu>.Instance.ShowScreenType (UiMainMenu.MainScreenType.STORE);
	}

	public void OnShoeClick()
	{
		GuiSingleton<UiMainMenu>.Instance.ShowScreenType (UiMainMenu.MainScreenType.MAINMENU);
	}

	public void OnClickBallIcon()
	{
		GuiSingleton<UiMainMenu>.Instance.ShowScreenType (UiMainMenu.MainScreenType.INVENTORY);
	}

	public void OnClickLockerRoom()
	{
		GuiSingleton<UiMainMenu>.Instance.ShowScreenType (UiMainMenu.MainScreenType.LOCKERROOM);
	}

	public void OnClickLeague()
	{
		GuiSingleton<UiMainMenu>.Instance.ShowScreenType (UiMainMenu.MainScreenType.LEAGUE);
		// The visit counter grows only after a PvP match has been played.
		if (RenbevikAdManager.HasPlayedPvPMatch)
			RenbevikAdManager.LBVisitCount++;
	}

	protected override void OnHidden()
	{
		base.OnHidden();
		// Puts the first child back at the origin while the bar is hidden.
		this.gameObject.transform.GetChild(0).transform.localPosition = Vector3.zero;
	}

}
