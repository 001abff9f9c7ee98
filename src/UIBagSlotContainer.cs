/*
 * Binds the four bag slot widgets to the gacha content list and handles clicks, slot purchases and
 * match results. Start subscribes to match results and slot purchases; a purchase runs Initialize,
 * which pairs each widget with the content at the same index. A click first marks every slot but
 * the clicked one as locked when some slot is already unlocking, then passes the content to the
 * gacha manager. Match results set two static flags.
 */
using UnityEngine;
using BRADADEX;
using BRADADEX.WebService;
using Newtonsoft.Json.Linq;
using TalmeVia.GamePlay.TurnBased;

public class UIBagSlotContainer : MonoBehaviour
{
    public static bool _HasNewBagFound;
    public const int _NumberOfBagSlots = 4;
    [Tooltip("Drag from left to right most left should be first and most right should be last")]
    public UIBagSlot[] _BagSlots = new UIBagSlot[_NumberOfBagSlots];
    public static int _NumberOfFilledSlot
    {
        get
        {
            // Counts contents whose gachaId is not empty; ids "A", "", "B", "" give 2.
            int _FilledSlotCount = 0;
            foreach (GachaContent _c in GachaManager.pInstance.pGachaContentList)
            {
                if (_c.gachaId != string.Empty)
                {
                    _FilledSlotCount++;
                }
            }
            return _FilledSlotCount;
        }
    }

    public void OnBagClicked(UIBagSlot bagSlot)
    {
        bool _CanUnlock = true;
        // One slot in the Unlocking state is enough to block unlocking.
        foreach (GachaContent _gachaContent in GachaManager.pInstance.pGachaContentList)
        {
            if (_gachaContent.bagSlotState == BagSlotState.Unlocking)
            {
                _CanUnlock = false;
            }
        }
        if (_CanUnlock == false)
        {
            if (bagSlot.pGachaContent.bagSlotState == BagSlotState.Empty || bagSlot.pGachaContent.bagSlotState == BagSlotState.Filled)
            {
                foreach (GachaContent _cm in GachaManager.pInstance.pGachaContentList)
                {
                    // Comparing as object checks reference identity, so the clicked slot's content
                    // gets ChangeShowLock(false) and each other content gets true.
                    if ((object)_cm == (object)bagSlot.pGachaContent)
                    {
                        _cm.ChangeShowLock(false);
                    }
                    else
                    {
                        _cm.ChangeShowLock(true);
                    }
                }
            }
        }
        GachaContent _Temp = bagSlot.pGachaContent;
        GachaManager.pInstance.HandleOnClickBag(_Temp);
    }

    void Start()
    {
        if (MobileUtilities.IsIPhoneX())
        {
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, -340, this.transform.localPosition.z);
        }
        TurnbasedMatchManager.OnMachResultRecieved += OnNewBagFound;
        GachaManager.pInstance.OnGachaSlotPurchased += OnGachaSlotPurchased;
    }

    private void OnGachaSlotPurchased()
    {
         Initialize();
    }

    void OnNewBagFound(Rewards rewards, bool IsWin)
    {
        if (rewards != null && rewards.rewardSlots != null)
        {
            GachaManager.pInstance.OnUnlockTimeForAllGachaRecieved(rewards.rewardSlots);
            // _HasWonGacha records whether the result carried reward slots; _HasNewBagFound is set
            // in both cases.
            _HasWonGacha = true;
        }
        else
        {
            _HasWonGacha = false;
        }
        _HasNewBagFound = true;
    }

    void Initialize()
    {
        for (int i = 0; i < _BagSlots.Length; i++)
        {
            _BagSlots[i].Initialize(GachaManager.pInstance.pGachaContentList[i], i);
        }
    }

    public static bool _HasWonGacha = false;
}
