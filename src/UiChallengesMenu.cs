/*
 * Renders the challenge rows as a recycled list on top of CGUIMenu. PopulateItems creates only as
 * many widgets as the menu shows plus a buffer, and SetNextItemInMenu rebinds a widget to the
 * entry at its stored index whenever the base class recycles it. mChallenges is the single source
 * of rows, and whichever side of a ChallengesData is filled decides how its item is initialised.
 * Deleting a row removes it from the saved sent-challenge history and the list, then rebuilds the
 * whole menu.
 */
using SelneRa;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiChallengesMenu : CGUIMenu
{
	/// <summary>
	/// Raised with the challenge of a row removed through OnChallengeItemDeleted.
	/// </summary>
	public System.Action<CGChallengeData> OnUpdatedChallenges;
	public UiChallenges _ChallengesUI;

	List<ChallengesData> mChallenges = new List<ChallengesData>();

	public void PopulateItems(List<ChallengesData> inData)
	{
		ClearMenu();

		// A null list becomes empty; mMaxItems changes only for a non-empty list and otherwise
		// keeps its old value.
		mChallenges = inData ?? new List<ChallengesData>();
		if (inData != null && inData.Count > 0)
		{
			mMaxItems = mChallenges.Count;
		}

		UpdateChallengeCount();

		// Create the items
		for (int i = 0; i < mItemsInMenu + _BufferItemsCount; i++)
		{
			// Entries beyond the first mItemsInMenu plus _BufferItemsCount get no widget here;
			// they appear when SetNextItemInMenu recycles one.
			if (mChallenges.Count > i)
			{
				GameObject newObj = AddTemplateWidget();
				newObj.name = i.ToString();
				ChallengesData data = mChallenges[i];
				UiChallengeItem challengeItem = newObj.GetComponent<UiChallengeItem>();

				if (data._Challenged != null && !string.IsNullOrEmpty(data._Challenged.ChallengeID))
				{
					challengeItem.Init(data._Challenged);

					// Clearing the delegate before adding keeps exactly one subscriber even if the
					// item was set up before.
					challengeItem.OnChallengeItemDeleted = null;
					challengeItem.OnChallengeItemDeleted += OnChallengeItemDeleted;
				}
				else if ( data._BeingChallenged != null && !string.IsNullOrEmpty(data._BeingChallenged.ChallengeID))
				{
					challengeItem.Init(data._BeingChallenged);

					challengeItem._ChallengeText.text = string.Format(Localization.Get("challenge_awaiting_text"), data._BeingChallenged.OpponentName);

					challengeItem.OnChallengeUpdated = null;
					challengeItem.OnChallengeUpdated += OnChallengeUpdated;

					challengeItem.OnChallengeItemDeleted = null;
					challengeItem.OnChallengeItemDeleted += OnChallengeItemDeleted;

					// Nudging is allowed only once the previous buzz has expired.
					challengeItem._NudgeBtn.isEnabled = data._BeingChallenged.HasBuzzExpired();
				}
				else
				{
					// Separator entry with neither side set.
					challengeItem.Init(null);
				}

				CGWidget widget = newObj.GetComponent<CGWidget>();
				if (widget != null)
				{
					// The stored index is what SetNextItemInMenu later uses to find this widget's
					// entry.
					widget.SetIndex(i);
				}

				newObj.SetActive(true);
			}
		}

		if (_ScrollView != null)
		{
			// Move it to up position
			_ScrollView.Invoke("ResetPosition", 0.5f);

		}

		_Grid.DelayedReposition();
	}

	/// <summary>
	/// Copies the new buzz expiry into every matching sent entry so a recycled widget shows the
	/// right nudge state.
	/// </summary>
	void OnChallengeUpdated(CGChallengeData inData)
	{
		if (mChallenges != null && inData != null)
		{
			for (int i = 0; i < mChallenges.Count; i++)
			{
				if (mChallenges[i]._BeingChallenged != null && mChallenges[i]._BeingChallenged.ChallengeID == inData.ChallengeID)
				{
					mChallenges[i]._BeingChallenged.BuzzExpireTime = inData.BuzzExpireTime;
				}
			}
		}
	}

	/// <summary>
	/// Counts only received entries in state Waiting; sent and separator entries are ignored.
	/// </summary>
	void UpdateChallengeCount()
	{
        int challengeCount = 0;
		foreach (var challengeData in mChallenges)
		{
			if (challengeData._Challenged != null && challengeData._Challenged.State == CGChallengeData.ChallengeState.Waiting)
			{
				challengeCount++;
			}
		}
        GuiSingleton<UiPlayWithFriends>.Instance.OnChallengesUpdated(challengeCount);
	}

	protected override void SetNextItemInMenu(CGWidget inWidget)
	{
		// The base class runs first, then the widget is rebound to the entry at its index; an
		// out-of-range index leaves it untouched.
		base.SetNextItemInMenu(inWidget);

		if (inWidget != null)
		{
			try
			{
				if (mChallenges != null && mChallenges.Count > inWidget.GetIndex() && inWidget.GetIndex() >= 0)
				{
					ChallengesData data = mChallenges[inWidget.GetIndex()];
					inWidget.name = inWidget.GetIndex().ToString();
					UiChallengeItem challengeItem = inWidget.gameObject.GetComponent<UiChallengeItem>();
					if (challengeItem != null)
					{
						// Reset clears what the previous entry left on the reused item before it
						// is initialised again.
						challengeItem.Reset();

						if (data._Challenged != null && !string.IsNullOrEmpty(data._Challenged.ChallengeID))
						{
							challengeItem.OnChallengeItemDeleted = null;
							challengeItem.Init(data._Challenged);
							challengeItem.OnChallengeItemDeleted += OnChallengeItemDeleted;
						}
						else if (data._BeingChallenged != null && !string.IsNullOrEmpty(data._BeingChallenged.ChallengeID))
						{
							challengeItem.Init(data._BeingChallenged);

							challengeItem.OnChallengeUpdated = null;
							challengeItem.OnChallengeUpdated += OnChallengeUpdated;

							challengeItem.OnChallengeItemDeleted = null;
							challengeItem.OnChallengeItemDeleted += OnChallengeItemDeleted;

							// Set the Text
							challengeItem._ChallengeText.text = string.Format(Localization.Get("challenge_awaiting_text"), data._BeingChallenged.OpponentName);

							// Update Nudge
							challengeItem._NudgeBtn.isEnabled = data._BeingChallenged.HasBuzzExpired();
						}
						else
						{
							challengeItem.Init(null);
						}
					}
				}
			}
			catch (Exception e)
			{
				// Binding errors are logged with the widget index rather than thrown.
				Debug.LogError(e.Message + " : " + inWidget.GetIndex());
			}
		}
	}

	/// <summary>
	/// Removes every saved entry with this id, stepping the index back after each removal, and
	/// saves only if one was removed.
	/// </summary>
	void RemoveChallengeFromHistory(string inChallengeId)
	{
		List<CGChallengeData> history = PWFModeManager.GetSavedChallenges();

		if (history != null)
		{
			bool needsToOverWriteChallengesJson = false;

			for (int i = 0; i < history.Count; i++)
			{
				if (history[i].ChallengeID == inChallengeId)
				{
					history.RemoveAt(i);
					i--;
					needsToOverWriteChallengesJson = true;
				}
			}

			if (needsToOverWriteChallengesJson)
			{
				PWFModeManager.SaveToSentChallenges(history);
			}
		}
	}

	void OnChallengeItemDeleted(UiChallengeItem item)
	{
		RemoveChallengeFromHistory(item.pChallengeData.ChallengeID);

		// Rows are matched by reference to the item's challenge object.
		foreach (var c in mChallenges)
		{
			if (c._BeingChallenged != null && c._BeingChallenged == item.pChallengeData)
			{
				mChallenges.Remove(c);

				if (OnUpdatedChallenges != null)
				{
					OnUpdatedChallenges(c._BeingChallenged);
				}

				// Leaving the loop right after Remove avoids continuing a foreach over a modified
				// list, which would throw.
				break;
			}
			else if (c._Challenged != null && c._Challenged == item.pChallengeData)
			{
				mChallenges.Remove(c);

				if (OnUpdatedChallenges != null)
				{
					OnUpdatedChallenges(c._Challenged);
				}

				break;
			}
		}

		_Grid.DelayedReposition(null);
		// Rebuilds all widgets from the shortened list; the count passed on includes a separator
		// row if one remains.
		PopulateItems(mChallenges);

		if (_ChallengesUI != null)
		{
			_ChallengesUI.UpdateChallengesCount(mChallenges.Count);
		}
	}
}
