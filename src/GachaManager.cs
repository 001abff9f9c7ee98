using UnityEngine;
using System.Collections.Generic;
using BRADADEX.WebService;
using SelneRa;
using System.Collections;
using System;
using System.Linq;

using Random = UnityEngine.Random;

/// <summary>
/// Singleton that rebuilds the slot list from the server and drives bag timers, opening and the
/// events that follow.
/// </summary>
public class GachaManager : MonoBehaviour {

	// ---------- Constants
	public const string _GearBagGacha = "gearBagGacha";
	public const string _DailyBagGacha = "dailyBagGacha";

	#region Public Events Callback With Delegate.

	// Event Listener for when gacha slot is purchased.
	public event Action OnGachaSlotPurchased;

	// Event Listener for when gacha tutorial is complete.
	public event Action OnGachaTutorialComplete;

	// Event Listener for when gacha is Opened.
	public event Action OnGachaOpened;

	// Event Listener for when gacha is Rewarded.
	public event Action OnGachaRewarded;

	#endregion

	//---------- Public Properties

	public GachaContent pCurrentGachaContent {get;private set;}

	public int pNewBagSlotIndexNo { get; protected set; }

	private List<GachaContent> mGachaContentList = null;
	public List<GachaContent> pGachaContentList{
		get {return mGachaContentList;}
	}
	
	public UiBagDetail pCurrentBagDetail {

		get {return mCurrentBagDetail;}
	}
	
	// Hacked for tutorial.
	[HideInInspector] public string _NewGacha = null;
	
	private List<string> mPreviousSlotIdList = null;

	public UiBagOpen pCurrentBagOpen  {
		
		get { return mCurentBagOpen; }
	 
	 }
	
	//---------- Private Properties
	UiBagDetail mCurrentBagDetail = null;
	UiBagOpen mCurentBagOpen = null;

	private Dictionary<string,BRADADEX.WebService.GSPVPResults.PVPRewards> rewardSlots {
		get { return UserData.pPlayer.rewardSlots; }
	}

	public bool isGachaTutorialOver = false;
	
	//---------- Singleton
	private static GachaManager mInstance = null; 
	/// <summary>
	/// Returns null and logs if it is read before Awake has run.
	/// </summary>
	public static GachaManager pInstance {
		get { 
		    if(mInstance != null) {
				return mInstance;	
			} else { 
				CGDebug.LogException("Gachamanager mInstance is null", CGDebug.Priority.High);
				return null;
			}
		}
		
	} 
	
	//---------- Unity Methods
	void Awake() {

		mInstance = this;

		// Configure event listener for when configuration is loaded.
		GSConfiguration.AddConfigLoadedListener(OnConfigLoaded);
	}

	void Start() {

        // The bag manager events must exist by Start, so DailyBagManager has to be awake first.
        DailyBagManager.pInstance.OnRewardClaimed += OnGachaOpenedCallback;
        DailyBagManager.pInstance.OnBagReady += OnGachaRewardedCallback;

        TalmeVia.GamePlay.TurnBased.TurnbasedMatchManager.OnMachResultRecieved += OnMatchResultRecieved;

		// Configure event listener for FBLogin.
		UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;

		// A server time update refetches every slot, so the local timers pick up time that passed
		// while the game was in the background.
		SelneRa.ServerTimeManager.pInstance.OnServerUpdateElapsedTime += OnApplicationFocusGame;
    }

	void OnFacebookLinkedWithGamesparks() {

		// The listener removes itself, so the refetch happens once per link.
		InitializeGachaContent();

		// Remove event listener.
		UserData.OnFacebookLinkedWithGamesparks -= OnFacebookLinkedWithGamesparks;
	}

	void OnConfigLoaded(Catalog catalog) {

		if(null == catalog) return;

		InitializeGachaContent();
	}

    void OnApplicationFocusGame() {
        InitializeGachaContent();
    }

	// Get all slots from Gamesparks and create our our copy of data - Gachacontent
	public void InitializeGachaContent() {
		
		// Get bags with Gamesparks and create our own copy. 
		GSRewardSlots.GetRemainingUnlockTimeForAllGachas(OnUnlockTimeForAllGachaRecieved);
    }

	// Create or update Gachacontent.
	// Also get the current bag state and start countdown sequence.
	// Sign up for events to Show Popup and Disable Bag button when bag is already open.
	public void OnUnlockTimeForAllGachaRecieved(Dictionary<string, GSPVPResults.PVPRewards> rewardSlots) {
		if (null == rewardSlots) return;

		// Create new gachacontent object if one not exists.
		if (null == mGachaContentList)
			mGachaContentList = new List<GachaContent>();

		// Here we are trying to find a new slot bag which have new reward. To identify this bag, we check which bag its gachaId is not Empty and not present in PreviousSlotIdList 
		// Store its SlotId --> So we can use it for Current GachaContent.
		string newRewardSlotId = null; int i=-1;
		// Stays -1 on the first load and whenever no new bag is found.
		pNewBagSlotIndexNo = i;

		// On the first load there is no previous list, so no slot counts as new.
		if(mPreviousSlotIdList != null) {
			foreach(var item in rewardSlots.Keys) {
				// The index counts dictionary keys in enumeration order, which is the order the
				// slot UI is expected to follow.
				i++;
				if(rewardSlots[item].gachaId != string.Empty) {
					if(!mPreviousSlotIdList.Contains(item)) {
						pNewBagSlotIndexNo = i;
						newRewardSlotId = item;
						break;
					}
				}
			}
		}
		else {
			mPreviousSlotIdList = new List<string>();
		}

		// Get any random slot id if no new bag is found.
		if(null == newRewardSlotId)
			newRewardSlotId = rewardSlots.Keys.First();

		// Clear the previous version of list
		mGachaContentList.Clear();
		// Rebuilt below with only the filled slots, so the next load can spot a bag that has just
		// appeared.
		mPreviousSlotIdList.Clear();
		
		// Update Gachacontent that relfect the updated bag state from server.
		foreach (var rewardSlotKey in rewardSlots.Keys) {

			var rewardSlot = rewardSlots[rewardSlotKey];

			// *** Altered
			if( rewardSlot.gachaId == "tutorialBag1Gacha") {
				// The server gives minutes and the tutorial needs seconds, so 2 becomes 120; zero
				// becomes 1 so the tutorial wait is never zero.
				Singleton<TutorialManager>.Instance.GetTutorial("gacha_wait_for_timer").time = rewardSlot.timeRemainingToUnlock == 0.0d ? 1.0f : (float)rewardSlot.timeRemainingToUnlock * 60.0f;
			}
			else if( rewardSlot.gachaId == "tutorialBag2Gacha") {
				Singleton<TutorialManager>.Instance.GetTutorial("gacha_wait_for_timer").time = (float)rewardSlot.timeRemainingToUnlock * 60.0f;
			}

            // A slot whose unlock has not started counts as locked; minutes become seconds, for
            // example 3 becomes 180.
            GachaContent gachaContent = new GachaContent(rewardSlotKey, rewardSlot.gachaId, (0 == rewardSlot.unlockStartTime), rewardSlot.timeRemainingToUnlock * 60.0d, rewardSlot);
			mGachaContentList.Add(gachaContent);

			// *** Get Current Bag.
			if (rewardSlotKey == newRewardSlotId) {
				pCurrentGachaContent = gachaContent;
			}	

			if (rewardSlot.gachaId != string.Empty) {
				mPreviousSlotIdList.Add(rewardSlotKey);
			}
		}
		
		// Register event to update Gachacontent.
		StopCoroutine("UpdateSlotTime");
		StartCoroutine("UpdateSlotTime");	
		
		// *** Callback OnGachaSlotPurchased Event.
		if (null != OnGachaSlotPurchased) {
				// With a listener present, the event is held back until the main menu state.
				StartCoroutine(WaitForMainMenu());
		}
		else {
			// With no listener yet, this waits for one to register before raising the event.
			StartCoroutine(WaitForGachaSlotUIToRegester());
		}
	}

	// GachaSlotUI is not created when Person joins a Multiplayer, so wait until player is back to main menu to invoke 'OnGachaSlotPurchased'.
	IEnumerator WaitForMainMenu() {

		// Polls once a frame, so it never ends if the state machine does not come back to
		// MainMenu.
		while(BullyFSM.pInstance.current.name != "MainMenu") {

			yield return new WaitForEndOfFrame();
		}

		// Gives the menu UI a short time to settle before listeners act on the event.
		yield return new WaitForSeconds(0.1f);

		OnGachaSlotPurchased();
    }

	// Wait till the Event listener is registered by Gachso the control can go the Event.
	IEnumerator WaitForGachaSlotUIToRegester() {

			Debug.LogError("Gacha Exception case in slot");

			while (null == OnGachaSlotPurchased) yield return null;

			if (null != OnGachaSlotPurchased) {

				OnGachaSlotPurchased();
			}
	}
	
	
	IEnumerator UpdateSlotTime() {
		
		// This yield does not stop the coroutine; the loop below still reads the list.
		if(null == mGachaContentList) yield return null;

		// Continously update the slot time until thee last slot/ gacha content.
		while(true) {

			// The list is cleared and refilled on each reload, and the coroutine is restarted at
			// the same time.
			foreach(GachaContent gachaContent in mGachaContentList) {

                gachaContent.UpdateTime();

			}
			
			// Wait for next second.
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	// Clicking the Bag on the Tab.
	public void HandleOnClickBag(GachaContent currentGachaContent) {

		SelneRa.UserNotifyManager.pInstance.AddUserNotifyActionList(null, int.MaxValue);

		// Set before the branch, so the loaded panels below use this bag.
		pCurrentGachaContent = currentGachaContent;

		// When Bag is in 'Ready to Open' state and clicked.
		if( null != currentGachaContent && currentGachaContent.bagSlotState == BagSlotState.ReadyToOpen ) {

			UiLoadingCursor.Show(true);

			// Opening a Gacha/ Bag will give us the rewards.
			GSGacha.GachaPull(currentGachaContent.gachaId, 0, currentGachaContent.slotId, OnGachaPurchased);
        } 
		else {
		
			// Load Bag Opening Cut-scene.
			UiLoadingCursor.Show(true);
			ResourceManager.Load("gachaopen/Panel-GachaOpen", OnGachaOpenLoaded, ResourceManager.ResourceType.Object);
		}
	}
		
	private void OnGachaPurchased(string productID, GSPurchasing.PurchaseResponse result) {

		UiLoadingCursor.Show(false);
		
		// On a failed pull the bag stays as it was and the loading cursor is already hidden.
		if(false == string.IsNullOrEmpty(result.error)) {
			
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
			return;
		}

		// Since we are not recieving any new rewards for Gears and Boosters, this is safe.
		if(null == result.rewards) return;

		//Update GachaContent based on SlotId after purchasing a bag.
		pCurrentGachaContent.ChangeBagSlotState(BagSlotState.Empty);
		pCurrentGachaContent.SetReward(result.rewards);

		//Start bag open sequence for newly purchased bag.
		pInstance.HandleOnClickBag( pCurrentGachaContent );

		//GachaOpen is used to trigger tutorial event.
		OnGachaOpenedCallback();
	}

	public void OnGachaTutorialCompleted() {
		
		if (null != OnGachaTutorialComplete) {
		
			OnGachaTutorialComplete();
		}
	}
  
	public void OnGachaOpenedCallback() {
        if (null != OnGachaOpened) {
            OnGachaOpened();
        }
    }

	// This Method was called by OnMatchResultRecieved
	// Event Listener can be registered on this to Update the State Gacha UI
    private void OnMatchResultRecieved(BRADADEX.WebService.Rewards reward , bool isWin) {

		if(null == reward) return;

		if(null == reward.rewardSlots) return;
	
	    // Only match results that carry reward slots raise the rewarded event.
	    OnGachaRewardedCallback(true);    
	}

	public void OnGachaRewardedCallback(bool isReady) {

        if (null != OnGachaRewarded) {
			OnGachaRewarded();  
		}	
	}

	// Listner is in the TutorialManager FSM
	public void OnPvpResultEnd(bool isPlayerWon) {
		gameObject.GetComponent<GachaTutorial>().OnPvpMatchEnd(isPlayerWon);
	}

    #region Bag Open specific

    // Bag Open sequence started. 
    private void OnGachaOpenLoaded(ResourceEvent inEvent, string inUrl, System.Object inObj, object inData) {

		if (inEvent == ResourceEvent.COMPLETE) {
			
			// *** Instantiate Bag-Open Prefab.
			UiBagOpen uiBagOpen = Utilities.Instantiate<UiBagOpen>((GameObject)inObj, "Panel-GachaOpen", Singleton<GuiManager>.Instance._Root.transform);

			// Assign the Prefab to GachaManager
			mCurentBagOpen = uiBagOpen;

			// Immediate Open the Bag & Make BagDetailsCall. Case in which are getting the reward right on the spot, Open Bag -> BagDetails
			if( null != pCurrentGachaContent.reward ) {

			  	UiLoadingCursor.Show(false);
			  
			  	// Show Bag Delay --> Popup -->Give Reward
			  	uiBagOpen.Initialize(pCurrentGachaContent.reward, pCurrentGachaContent);

				// Show the Bag on Rule.
				uiBagOpen.Show(true);

				// Refetches the slots so the emptied slot and the timers match the server right
				// after opening.
				InitializeGachaContent(); // Makes sure the timer started to go off here itself, instead of spewing it after 1 update.

			} else {

				// Bag Delay --> Popup --> Go to BageDetails Screen.
				// Checking for a condition that doesnt apply to anything else.
				// Since we already are opening a Bag with no reward pulled, we can make a deatils call. [gotBagDetails]
				// Setup the bag OpenPrefab with rewards from BagDetails
				uiBagOpen.gameObject.SetActive(false);
				ResourceManager.Load("bagdetail/Panel-BagDetail", OnBagDetailLoaded, ResourceManager.ResourceType.Object, uiBagOpen);
			}

		} else if (inEvent == ResourceEvent.FAILED) {
			UiLoadingCursor.Show(false);
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("fail_to_load");
		}
    }
    
    //---------->>>> Getting BagDetails Screen
	private void OnBagDetailLoaded(ResourceEvent inEvent, string inUrl, System.Object inObj, object inData) {
		
		// The cursor is hidden on success and on failure alike.
		UiLoadingCursor.Show(false);

		if (inEvent == ResourceEvent.COMPLETE) {

			UiBagDetail bagDetails = Utilities.Instantiate<UiBagDetail>((GameObject)inObj, "Panel-BagDetail", Singleton<GuiManager>.Instance._Root.transform);
			mCurrentBagDetail = bagDetails;

			// inData is the hidden UiBagOpen passed in when the panel load started.
			bagDetails.SetData(pCurrentGachaContent, (UiBagOpen)inData);
			
		} else if (inEvent == ResourceEvent.FAILED) {
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel("fail_to_load");
		}
	}

	#endregion

}
