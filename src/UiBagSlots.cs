using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.BagSlot;
using SelneRa.SoccerHeroes.BagSlot.UI;

/// <summary>
/// The strip of bag slots under the main menu: one widget per slot of BagSlotsManager, showing
/// the bag it holds and its timer; a tap on a filled slot opens UIBagSlotPopup for it. A slot
/// is open to unlock when no other slot is counting down.
/// </summary>
public class UiBagSlots : GuiSingleton<UiBagSlots>
{
	public const string _AssetPath = "uibagslots/Panel-BagSlots";

	/// <summary>
	/// Set when the player moves to another game mode; the next show refreshes the slots.
	/// </summary>
	public static bool _ModesChanged = false;

	/// <summary>
	/// One widget per bag slot, in slot order.
	/// </summary>
	public CGWidget[] _SlotWidgets = new CGWidget[BagSlotsManager._TotalBagSlots];

	private string mShownFrom = string.Empty;
	private static bool mIsLoading = false;

	#region Static
	/// <summary>
	/// Shows the slots, loading the panel first when there is none yet; inFrom names the screen
	/// that asked.
	/// </summary>
	public static void ShowUi(string inFrom, bool inAnimate)
	{
		if (HasInstance())
		{
			Instance.mShownFrom = inFrom;
			Instance.Show(inAnimate);
		}
		else if (!mIsLoading)
		{
			mIsLoading = true;
			ResourceManager.Load(_AssetPath, OnUiLoaded, ResourceManager.ResourceType.Object, new object[] { inFrom, inAnimate });
		}
	}

	private static void OnUiLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		mIsLoading = false;
		if (inEvent == ResourceEvent.COMPLETE)
		{
			object[] userData = (object[])inUserData;
			UiBagSlots slots = Utilities.Instantiate<UiBagSlots>(inObject, "Panel-BagSlots", Singleton<GuiManager>.Instance._Root.transform);
			slots.mShownFrom = (string)userData[0];
			slots.Show((bool)userData[1]);
		}
	}
	#endregion

	#region Panel
	protected override void OnShown()
	{
		base.OnShown();
		_ModesChanged = false;
		RefreshSlots();
		CheckForTutorials();
	}

	/// <summary>
	/// Redraws every slot from the saved bag slots.
	/// </summary>
	public void RefreshSlots()
	{
		if (BagSlotsManager.pInstance == null)
		{
			return;
		}

		for (int i = 0; i < _SlotWidgets.Length; i++)
		{
			CGWidget widget = _SlotWidgets[i];
			if (widget == null)
			{
				continue;
			}

			BagSlots.BagSlot slot = BagSlotsManager.GetBagSlotAt(i);
			widget.SetIndex(i);

			if (slot.pIsEmpty)
			{
				widget.SetText(Localization.Get("empty_slot"), true);
			}
			else if (slot.pIsReadyToOpen)
			{
				widget.SetText(Localization.Get("open"), true);
			}
			else if (slot.pIsLocked)
			{
				widget.SetText(Localization.Get(slot._BagID.ToLower()), true);
			}
			else
			{
				TimeSpan remaining = slot.pRemainingTime;
				widget.SetText(string.Format("{0:00}h:{1:00}m", Mathf.Floor((float)remaining.TotalHours), remaining.Minutes), true);
			}

			UIEventListener.Get(widget.gameObject).onClick = OnSlotClicked;
		}
	}

	/// <summary>
	/// Starts the first bag slot tutorial not yet done, once a slot holds a bag.
	/// </summary>
	public void CheckForTutorials()
	{
		if (BagSlotsManager.pInstance == null || Singleton<TutorialManager>.Instance == null)
		{
			return;
		}

		bool hasBag = false;
		for (int i = 0; i < BagSlotsManager._TotalBagSlots; i++)
		{
			if (!BagSlotsManager.GetBagSlotAt(i).pIsEmpty)
			{
				hasBag = true;
				break;
			}
		}
		if (!hasBag)
		{
			return;
		}

		string[] tutorials = { "TutorialHighlightBagSlot", "TutorialHighlightBagSlot2", "TutorialHighlightBagSlot3" };
		for (int i = 0; i < tutorials.Length; i++)
		{
			if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(tutorials[i]))
			{
				Singleton<TutorialManager>.Instance.StartTutorial(tutorials[i]);
				break;
			}
		}
	}

	public void HidePanelWithDelay(float inDelay)
	{
		StartCoroutine(HideAfter(inDelay));
	}

	private IEnumerator HideAfter(float inDelay)
	{
		yield return new WaitForSeconds(inDelay);
		Hide(true);
	}

	private void OnSlotClicked(GameObject inSlot)
	{
		CGWidget widget = inSlot.GetComponent<CGWidget>();
		if (widget == null)
		{
			return;
		}

		BagSlots.BagSlot slot = BagSlotsManager.GetBagSlotAt(widget.GetIndex());
		if (slot.pIsEmpty)
		{
			return;
		}

		UIBagSlotPopup.ShowPopup(slot, !IsAnySlotCountingDown(slot._Index));
	}

	private static bool IsAnySlotCountingDown(int inExceptIndex)
	{
		for (int i = 0; i < BagSlotsManager._TotalBagSlots; i++)
		{
			BagSlots.BagSlot slot = BagSlotsManager.GetBagSlotAt(i);
			if (i != inExceptIndex && !slot.pIsEmpty && !slot.pIsLocked && !slot.pIsReadyToOpen)
			{
				return true;
			}
		}
		return false;
	}
	#endregion
}
