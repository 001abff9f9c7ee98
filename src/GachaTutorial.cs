/*
 * Drives the gacha part of onboarding by chaining tutorial steps to bag actions. Finishing one
 * step triggers a GachaManager or server action and, often after an animation-length delay, starts
 * the next step. The chain runs: open bag, unlock the slot on the server, wait for its timer, pull
 * the reward, click the bag open, show the final reward. A static flag chooses between the first
 * run's description steps and the plain steps of the repeat run. On config load it also pulls a
 * first-slot reward whose unlock timer has run out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRADADEX.WebService;
using UnityEngine;
using UnityEngine.Assertions;

public class GachaTutorial : MonoBehaviour
{
    private GachaManager mGachaManager;

    /// <summary>
    /// Only ever set to true, by starting gacha_slot_instruction or observer_shot1, by
    /// gacha_slot_instruction being complete while unlock_gacha is not, or by finishing
    /// gacha_show_final_reward_description. When true, the plain step names replace the description
    /// variants, and steps already complete are started again.
    /// </summary>
    private static bool mSecondGachaTutorial=false;

    public static bool pSecondGachaTutorial { get { return mSecondGachaTutorial; } }

    // Use this for initialization
    void Start()
    {
        // Every handler below goes through the GachaManager on this same GameObject.
        mGachaManager = this.GetComponent<GachaManager>();
        TutorialManager.Instance.OnTutorialFinsihed += OnGachaSlotIntroductionFinished;
        TutorialManager.Instance.OnTutorialStarted += OnTutorialStarted;
        GSConfiguration.AddConfigLoadedListener(OnConfigLoaded);
    }

    private void OnTutorialStarted(Tutorial obj)
    {
        if (obj.name == "gacha_slot_instruction")
        {
            mSecondGachaTutorial = true;
        }
        if(obj.name == "observer_shot1")
        {
            mSecondGachaTutorial = true;
        }
    }

    private void OnConfigLoaded(Catalog catalog)
    {
        if (catalog == null)
        {
            return;
        }
        // Same check as at the top of OnGachaSlotIntroductionFinished, so a config load between
        // those two steps also switches to the plain step names.
        if (TutorialManager.Instance.IsTutorialComplete("gacha_slot_instruction") && !TutorialManager.Instance.IsTutorialComplete("unlock_gacha"))
        {
            mSecondGachaTutorial = true;
        }

        // Before match3_start is complete, the first reward slot is pulled if it holds a gacha,
        // has 0.1 or less left to unlock and its unlock has started. First() needs at least one
        // reward slot. For example, 0.05 remaining with a non-zero start time pulls, while 5
        // remaining waits.
        if(!TutorialManager.Instance.IsTutorialComplete("match3_start"))
        {
                if (UserData.pPlayer.rewardSlots.First().Value.gachaId != string.Empty)
                {
                if (UserData.pPlayer.rewardSlots.First().Value.timeRemainingToUnlock <= 0.1f)
                    {
                    if (UserData.pPlayer.rewardSlots.First().Value.unlockStartTime != 0)
                        {
                            GSGacha.GachaPull(UserData.pPlayer.rewardSlots.First().Value.gachaId, 0, UserData.pPlayer.rewardSlots.First().Key, OnGachaPullFinished);
                        }
                    }
                }
        }

    }

    void OnGachaPullFinished(string productID, GSPurchasing.PurchaseResponse result)
    {
        // Responses with an error or without rewards are dropped; only a successful pull rebuilds
        // the gacha content.
        if (!string.IsNullOrEmpty(result.error))
        {
            return;
        }
        if (result.rewards == null)
        {
            return;
        }
        GachaManager.pInstance.InitializeGachaContent();
    }


    public void OnPvpMatchEnd(bool isPlayerWon)
    {
        // Acts only in the repeat run. The match_2_end instructions key depends on the result, and
        // the step starts on the post-match main menu button unless it is already complete.
        if (!mSecondGachaTutorial)
        {
            return;
        }
        if (isPlayerWon)
        {
            TutorialManager.Instance.GetTutorial("match_2_end").Instructions = "tut_home_screen_bag";
        }
        else
        {
            TutorialManager.Instance.GetTutorial("match_2_end").Instructions = "match2_end_loose";
        }
        if(!TutorialManager.Instance.IsTutorialComplete("match_2_end"))
        TutorialManager.Instance.StartTutorial("match_2_end",collider:GuiSingleton<UiOneVsOnePostMatch>.Instance._MainMenuButton.GetComponent<BoxCollider>());
    }

    void OnGachaSlotIntroductionFinished(Tutorial obj)
    {
        // Re-checked on every finished step before the name switch, so the branches below see the
        // updated flag.
        if (TutorialManager.Instance.IsTutorialComplete("gacha_slot_instruction") && !TutorialManager.Instance.IsTutorialComplete("unlock_gacha"))
        {
            mSecondGachaTutorial = true;
        }

        if (obj.name == "match_2_end")
        {
            // In the repeat run, finishing match_2_end leaves the post-match screen. The handler
            // unsubscribes only once the manager reports the gacha tutorial is over.
            if (mSecondGachaTutorial)
            {
                GuiSingleton<UiOneVsOnePostMatch>.Instance.OnBackButtonClicked();
            }
            if (mGachaManager.isGachaTutorialOver)
            {
                TutorialManager.Instance.OnTutorialFinsihed -= OnGachaSlotIntroductionFinished;
            }
        }
        else if (obj.name == "gacha_slot_instruction_description")
        {
            // Opens the current bag's details, then waits for the detail panel before starting the
            // unlock step.
            mGachaManager.HandleOnClickBag(mGachaManager.pCurrentGachaContent);
            StartCoroutine(WaitForGachaDetailToLoadToStartUnlockDescriptionTuorial());
        }
        else if (obj.name == "gacha_slot_instruction")
        {
            mGachaManager.HandleOnClickBag(mGachaManager.pCurrentGachaContent);
            StartCoroutine(WaitForGachaDetailToLoadToStartUnlockDescriptionTuorial());
        }
        else if (obj.name == "unlock_gacha_description")
        {
            // The unlock starts on the server behind a loading cursor, which OnGachaSlotUnlocked
            // hides. OnBagSlotStateChanged then follows the slot's later states.
            UiLoadingCursor.Show(true);
            GSGacha.StartGachaUnlock(mGachaManager.pCurrentGachaContent.gachaId, mGachaManager.pCurrentGachaContent.slotId, OnGachaSlotUnlocked);
            mGachaManager.pCurrentGachaContent.OnBagSlotStateChange += OnBagSlotStateChanged;
        }
        else if (obj.name == "unlock_gacha")
        {
            UiLoadingCursor.Show(true);
            GSGacha.StartGachaUnlock(mGachaManager.pCurrentGachaContent.gachaId, mGachaManager.pCurrentGachaContent.slotId, OnGachaSlotUnlocked);
            mGachaManager.pCurrentGachaContent.OnBagSlotStateChange += OnBagSlotStateChanged;
        }
        else if (obj.name == "gacha_wait_for_timer")
        {
            // The timer step is done: the timer label comes back and the unlock label reads
            // "open". The description step starts if not yet complete. Otherwise only the repeat
            // run continues, with the purchase button disabled and gacha_open_reward started on
            // it.
            mGachaManager.pCurrentBagDetail._LabelTimer.enabled = true;
            mGachaManager.pCurrentBagDetail._LabelUnlock.text = Localization.Get("open");
            if (!TutorialManager.Instance.IsTutorialComplete("gacha_open_reward_description"))
            {
                TutorialManager.Instance.StartTutorial("gacha_open_reward_description", collider: mGachaManager.pCurrentBagDetail._ButtonPurchase.GetComponent<BoxCollider>());
            }
            else
            {
                if (mSecondGachaTutorial)
                {
                    mGachaManager.pCurrentBagDetail._ButtonPurchase.enabled = false;
                    TutorialManager.Instance.StartTutorial("gacha_open_reward", collider: mGachaManager.pCurrentBagDetail._ButtonPurchase.GetComponent<BoxCollider>());

                }
            }
        }
        else if (obj.name == "gacha_open_reward_description")
        {
            // Pulls the reward with the bag detail's OnGachaPurchased as the callback.
            mGachaManager.pCurrentBagDetail._ButtonPurchase.enabled = false;
            GSGacha.GachaPull(mGachaManager.pCurrentGachaContent.gachaId, 0, mGachaManager.pCurrentGachaContent.slotId, mGachaManager.pCurrentBagDetail.OnGachaPurchased);
        }
        else if (obj.name == "gacha_open_reward")
        {
            GSGacha.GachaPull(mGachaManager.pCurrentGachaContent.gachaId, 0, mGachaManager.pCurrentGachaContent.slotId, mGachaManager.pCurrentBagDetail.OnGachaPurchased);
        }
        else if (obj.name == "gacha_click_fisrt_time_description")
        {
            // Opens the bag, then waits for its pull count to go negative before the final-reward
            // step.
            mGachaManager.pCurrentBagOpen.OnBagButtonClick();
            StartCoroutine(waitForGachaPullToBeZero());
            
        }
        else if (obj.name == "gacha_click_fisrt_time")
        {
            mGachaManager.pCurrentBagOpen.OnBagButtonClick();
            StartCoroutine(waitForGachaPullToBeZero());
            
        }
        else if (obj.name == "gacha_show_final_reward_description")
        {
            // Ends the first run and turns the static flag on, so the next run uses the plain
            // steps. isGachaTutorialOver is set only if the flag was already on.
            mGachaManager.pCurrentBagOpen.OnBagButtonClick();
            if (mSecondGachaTutorial)
            {
                mGachaManager.isGachaTutorialOver = true;
            }
            mSecondGachaTutorial = true;
            mGachaManager.OnGachaTutorialCompleted();
        }
            else if (obj.name == "gacha_show_final_reward")
        {
            mGachaManager.pCurrentBagOpen.OnBagButtonClick();
            if (mSecondGachaTutorial)
            {
                mGachaManager.isGachaTutorialOver = true;
            }
            mGachaManager.OnGachaTutorialCompleted();
        }
    }

    private IEnumerator waitForGachaPullToBeZero()
    {
        // Polls every frame while pGachaPull is 0 or more: 1 and 0 keep waiting, -1 continues.
        while (mGachaManager.pCurrentBagOpen.pGachaPull >= 0)
        {
            yield return null;
        }
            // The bag button stays disabled until WaitForAnimator turns it back on after the open
            // animation's current-state length.
            mGachaManager.pCurrentBagOpen._BagButton.enabled=false;
            if (!mSecondGachaTutorial)
            {
                StartCoroutine(WaitForAnimator("gacha_show_final_reward_description", mGachaManager.pCurrentBagOpen._Animator.GetCurrentAnimatorStateInfo(0).length, mGachaManager.pCurrentBagOpen._BagButton.GetComponent<BoxCollider>()));
            }
            else
            {
                StartCoroutine(WaitForAnimator("gacha_show_final_reward", mGachaManager.pCurrentBagOpen._Animator.GetCurrentAnimatorStateInfo(0).length, mGachaManager.pCurrentBagOpen._BagButton.GetComponent<BoxCollider>()));
            }
    }

    private void OnBagSlotStateChanged(BagSlotState state)
    {
        // On Empty, the click-the-bag step starts on the bag button after the detail's animation,
        // and this handler unsubscribes. On ReadyToOpen, gacha_wait_for_timer is finished from
        // code, which runs its finish branch.
        if (state == BagSlotState.Empty)
        {
            if (!mSecondGachaTutorial)
            {
                StartCoroutine(WaitForAnimator("gacha_click_fisrt_time_description", mGachaManager.pCurrentBagDetail._Animator.GetCurrentAnimatorStateInfo(0).length, mGachaManager.pCurrentBagOpen._BagButton.GetComponent<BoxCollider>()));
            }
            else
            {
                StartCoroutine(WaitForAnimator("gacha_click_fisrt_time", mGachaManager.pCurrentBagDetail._Animator.GetCurrentAnimatorStateInfo(0).length, mGachaManager.pCurrentBagOpen._BagButton.GetComponent<BoxCollider>()));
            }
            mGachaManager.pCurrentGachaContent.OnBagSlotStateChange -= OnBagSlotStateChanged;
        }
        else if (state == BagSlotState.ReadyToOpen)
        {
            TutorialManager.Instance.FinishTutorial("gacha_wait_for_timer", true);
        }
    }

    private IEnumerator WaitForGachaDetailToLoadToStartUnlockDescriptionTuorial()
    {
        // Polls every frame until the manager has a bag detail, then delays the unlock step by
        // that detail animator's current-state length.
        while (mGachaManager.pCurrentBagDetail == null)
        {
            yield return null;
        }

        if (!mSecondGachaTutorial)
        {
            StartCoroutine(WaitForAnimator("unlock_gacha_description", mGachaManager.pCurrentBagDetail._Animator.GetCurrentAnimatorStateInfo(0).length, mGachaManager.pCurrentBagDetail._ButtonPurchase.GetComponent<BoxCollider>()));
        }
        else
        {
            StartCoroutine(WaitForAnimator("unlock_gacha", mGachaManager.pCurrentBagDetail._Animator.GetCurrentAnimatorStateInfo(0).length, mGachaManager.pCurrentBagDetail._ButtonPurchase.GetComponent<BoxCollider>()));
        }
    }

    private IEnumerator WaitForAnimator(string turorialName, float waitTime, BoxCollider collider)
    {
        // waitTime is the state length read when the coroutine was started, so a 0.8-second
        // animation delays the step by 0.8 seconds.
        yield return new WaitForSeconds(waitTime);
        if (mGachaManager.pCurrentBagDetail != null)
        {
            if(mGachaManager.pCurrentBagDetail._ButtonPurchase)
            {
                mGachaManager.pCurrentBagDetail._ButtonPurchase.isEnabled = true;
            }
        }
        // A step that is already complete starts again only in the repeat run. The bag button is
        // turned back on either way.
        if (!TutorialManager.Instance.IsTutorialComplete(turorialName) || mSecondGachaTutorial)
        {
            TutorialManager.Instance.StartTutorial(turorialName, collider:collider);
        }
        mGachaManager.pCurrentBagOpen._BagButton.enabled = true;
    }

    private void OnGachaSlotUnlocked(bool sucess)
    {
        // A failed unlock is told to the player, who can start it again from the bag's details.
        if (!sucess)
        {
            UiLoadingCursor.Show(false);
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
            return;
        }

        UiLoadingCursor.Show(false);

        // Marks complete the variant of the open-bag and unlock steps that this run used, then
        // sets the slot to Unlocking.
        if (mSecondGachaTutorial)
        {

            Data.Persistent.MarkTutorialComplete("gacha_slot_instruction", false);
            Data.Persistent.MarkTutorialComplete("unlock_gacha", false);

        }
        else
        {
            Data.Persistent.MarkTutorialComplete("gacha_slot_instruction_description", false);
            Data.Persistent.MarkTutorialComplete("unlock_gacha_description", false);
        }

        mGachaManager.pCurrentGachaContent.ChangeBagSlotState(BagSlotState.Unlocking);

        // The timer step runs on the timer label, whose collider is enabled while the label itself
        // is disabled. The purchase button stays disabled meanwhile.
        if (!TutorialManager.Instance.IsTutorialComplete("gacha_wait_for_timer") || mSecondGachaTutorial)
        {
            mGachaManager.pCurrentBagDetail._LabelTimer.GetComponent<BoxCollider>().enabled = true;
            mGachaManager.pCurrentBagDetail._LabelTimer.enabled = false;
            if (mSecondGachaTutorial)
            {
                TutorialManager.Instance.GetTutorial("gacha_wait_for_timer")._ShowMiniWindow = false;
            }
            else
            {
                TutorialManager.Instance.GetTutorial("gacha_wait_for_timer")._ShowMiniWindow = false;
            }
            TutorialManager.Instance.StartTutorial("gacha_wait_for_timer", collider: mGachaManager.pCurrentBagDetail._LabelTimer.GetComponent<BoxCollider>());
            mGachaManager.pCurrentBagDetail._ButtonPurchase.enabled = false;
        }
    }
}
