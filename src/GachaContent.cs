/// <summary>
/// Client-side copy of one reward slot, with its bag state and unlock countdown in seconds.
/// </summary>
public class GachaContent {

    #region Internal Data Members

    // Model Data
    public string slotId = null;
    public string gachaId = null;
    public bool isLocked;
    public double timeRemaining;
    public BRADADEX.WebService.Rewards reward;
    public BagSlotState bagSlotState;
    public BRADADEX.WebService.GSPVPResults.PVPRewards slotContentInfo;
    public event System.Action<BagSlotState> OnBagSlotStateChange;
    public bool isThisBagUnLocking = true;

	#endregion

	public GachaContent(string slotId, 
                        string gachaId, 
                        bool isLocked, 
                        double timeRemaining, 
                        BRADADEX.WebService.GSPVPResults.PVPRewards slotContentInfo = null,
                        BRADADEX.WebService.Rewards reward = null)
	{
        this.slotId = slotId;
        this.gachaId = gachaId;
        this.isLocked = isLocked;
        this.timeRemaining = timeRemaining;
        this.slotContentInfo = slotContentInfo;
        this.reward = reward;


        // The state is set last so isLocked ends up matching it; a null gachaId is not equal to
        // string.Empty and falls into the lock checks.
        if (string.Empty == gachaId) {    // If Gacha_Id is Empty that means there is no BagSlot data and bag is empty.
            ChangeBagSlotState(BagSlotState.Empty);
        }else if (!isLocked) {                  // If Gacha_Id is found and bag is 'not locked' it means bag is unlocking, so change BagSlotState to Unlocking.
            ChangeBagSlotState(BagSlotState.Unlocking);
        }else if (isLocked) {                 // If Gacha_Id is found and bag is 'locked', it means bag can unlock right away by 'unlocking' it once, so change BagSlotState to Filled.
            ChangeBagSlotState(BagSlotState.Filled);
        }
    }

    // A store gacha is one from the catalog that is not held in a slot.
    public bool IsStoreGacha {
        get {
            // Throws if gachaId is null, since a dictionary key lookup cannot take null.
            if (BRADADEX.WebService.GSConfiguration.mCatalog.virtualGoods.ContainsKey(gachaId) && null == slotId) {
                return true;
            }
            return false;
        }
    }

    public void SetReward(BRADADEX.WebService.Rewards reward) {
       
        this.reward = reward;
    }

    public void ChangeBagSlotState(BagSlotState state) {

        this.bagSlotState = state;
		// Only Filled counts as locked; every other state clears the flag, so the state decides
		// the constructor's isLocked argument in the end.
		isLocked = (state == BagSlotState.Filled);
		
		if(null != OnBagSlotStateChange)
		OnBagSlotStateChange(state);
	}

    public void ChangeShowLock(bool showLock){
        isThisBagUnLocking = showLock;
    }

    /// <summary>
    /// Has no effect unless the bag is Unlocking; other states keep timeRemaining as it is.
    /// </summary>
    public void UpdateTime() {

        // Only update time if the Gacha is unlocking.
        if (bagSlotState == BagSlotState.Unlocking) {

            // Called once a second, so each call takes one second off, for example 120 seconds
            // becomes 119.
            timeRemaining -= 1;
        }

        // We are checking for 'timeRemaining < 0.0f' because we keep on getting it in milSec, ex: 0.9998f. 
        if (timeRemaining < 0.0f && bagSlotState == BagSlotState.Unlocking) {

            // The state only moves once the value goes below zero, so a bag starting at 2 seconds
            // turns ready on the third tick.
            ChangeBagSlotState(BagSlotState.ReadyToOpen);
        }
    }    
}
