/*
 * Builds the challenge list for the friends screen from a server fetch plus locally saved sent
 * challenges. OnEnable and FriendStatusChanged clear the menu and request the list.
 * OnGetChallenges filters and sorts the received entries and adds a valid host challenge. It then
 * appends the still-awaiting sent challenges after an empty separator entry and hands everything
 * to UiChallengesMenu. mChallenges keeps the fetched challenges so AddAwaitingResponses and the
 * count update can compare against them.
 */
using SelneRa;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One list row: _Challenged holds a fetched or host challenge, _BeingChallenged a saved sent one
/// awaiting reply; with both null the menu treats it as a separator.
/// </summary>
[System.Serializable]
public class ChallengesData
{
	public CGChallengeData _Challenged;
	public CGChallengeData _BeingChallenged;
}

public class UiChallenges : MonoBehaviour
{

	public UiChallengesMenu _ChallengesMenu;

	public GameObject _NoChallenges;

	public CGWidget _ChallengeNotification;

	List<CGChallengeData> mChallenges = new List<CGChallengeData>();

	public UIGrid _Grid;

	void Awake()
	{
	}

	void OnGetChallenges(WebServiceEvent inEvent, string inData, object inUserData)
	{
		if (inEvent == WebServiceEvent.PROGRESS)
		{
			return;
		}

		if (inEvent == WebServiceEvent.COMPLETE)
		{
			List<ChallengesData> data = new List<ChallengesData>();

			CGChallengeData[] challenges = inData.FromJson<CGChallengeData[]>();
			int challengeCount = 0;
			// A null parse leaves mChallenges as it was after the previous fetch.
			if (challenges != null)
			{
				mChallenges.Clear();
				foreach (var c in challenges)
				{
					//if received challenge is from blocked friend, ignore it and avoid it from receiving future challenges from him
					if (FriendManager.IsBlocked(c.Challenger))
					{
						// Challenges from blocked senders are left out of both the list and the
						// count.
						continue;
					}

					// Accepted challenges still in play are hidden; one past its expiry plus the
					// buffer (default 5 minutes) is shown as Completed with the opponent scoring
					// 0. For example, expiry 10:00 stays hidden at 10:04 and is shown at 10:06.
					if (c.State == CGChallengeData.ChallengeState.Accepted)
					{
						//add 5 minutes as buffer
						if (c.ChallengeExpiryTime.AddMinutes(GameDataConfig.GetInt("ChallengeExpiryBuffer", 5)) < ServerTime.pCurrentTime)
						{
							c.State = CGChallengeData.ChallengeState.Completed;
							c.OpponentScore = 0;
						}
						else
						{
							continue;
						}
					}

					if (c.State == CGChallengeData.ChallengeState.Waiting)
					{
						// Only Waiting challenges count toward the notification badge.
						challengeCount++;
					}

					ChallengesData newData = new ChallengesData();

					newData._Challenged = c;
					data.Add(newData);

					mChallenges.Add(c);
				}
			}


			// Add the host challenge if its valid
			CGChallengeData hostData = HostChallengeSystem.GetHostChallenge();
			// The host challenge joins only while Waiting and unexpired, and it also counts toward
			// the badge.
			if (hostData != null && hostData.State == CGChallengeData.ChallengeState.Waiting && !hostData.HasExpired())
			{
				challengeCount++;

				// Add to the lists
				ChallengesData newData = new ChallengesData();
				newData._Challenged = hostData;
				data.Add(newData);

				mChallenges.Add(hostData);
			}

			if (_ChallengeNotification != null)
			{
				_ChallengeNotification.gameObject.SetActive(challengeCount > 0);
				_ChallengeNotification.SetText(challengeCount.ToString(), true);
			}
		
			// Sort the list Challengs by time
			if (data.Count > 0)
				data.Sort((C1, C2) => C2._Challenged.ChallengeExpiryTime.CompareTo(C1._Challenged.ChallengeExpiryTime));

			// Add items to the challenge which waited to be replied.
			List<ChallengesData> awaitingResponses = AddAwaitingResponses();
			// Sent challenges follow the received ones, which are sorted latest expiry first. A
			// blank separator entry is added only when sent challenges exist.
			if (awaitingResponses.Count > 0)
			{
				ChallengesData temp = new ChallengesData();
				temp._BeingChallenged = null;
				temp._Challenged = null;
				data.Add(temp);

				data.AddRange(awaitingResponses);
			}
			
			_ChallengesMenu.PopulateItems(data);
			// The count includes the separator entry, so the empty-state object hides whenever any
			// row exists.
			UpdateChallengesCount(data.Count);

			UiLoadingCursor.Show(false);
		}
		else
		{
			// A failed fetch shows the empty state.
			UpdateChallengesCount(0);
			UiLoadingCursor.Show(false);
		}
		
	}

	/// <summary>
	/// Returns saved sent challenges still awaiting a reply. One whose id appears in the fetch with
	/// a state other than Waiting is dropped from the saved history, the index stepping back so the
	/// next entry is not skipped. The history is saved only when something was dropped.
	/// </summary>
	List<ChallengesData> AddAwaitingResponses()
	{
		List<ChallengesData> data = new List<ChallengesData>();

		List<CGChallengeData> history = PWFModeManager.GetSavedChallenges();

		if (history != null)
		{
			bool needsToOverWriteChallengesJson = false;

			for (int i = 0; i < history.Count; i++)
			{
				CGChallengeData localData = mChallenges.Find(e => e.ChallengeID == history[i].ChallengeID && e.State != CGChallengeData.ChallengeState.Waiting);
				if (localData != null)
				{
					history.RemoveAt(i);
					i--;
					needsToOverWriteChallengesJson = true;
				}
				else
				{
					ChallengesData newData = new ChallengesData();
					newData._BeingChallenged = history[i];
					data.Add(newData);
				}
			}

			if (needsToOverWriteChallengesJson)
			{
				// Save for history
				PWFModeManager.SaveToSentChallenges(history);
			}
		}
		return data;
	}

	void OnChallengeStatusUpdated(UiChallengeItem item)
	{
		// Removes by reference, then recounts after 0.25 seconds, once the grid has had time to
		// reposition.
		mChallenges.Remove(item.pChallengeData);

		_Grid.DelayedReposition(null);
		// Invoke finds the method by name, so renaming UpdateChallengesCountAfterStatus stops the
		// recount without a compile error.
		this.Invoke("UpdateChallengesCountAfterStatus", 0.25f);
	}

	private void UpdateChallengesCountAfterStatus()
	{
		List<CGChallengeData> history = PWFModeManager.GetSavedChallenges();
		// Counts fetched plus saved sent challenges; unlike the menu path, no separator is
		// counted.
		UpdateChallengesCount(mChallenges.Count + (history != null ? history.Count : 0));
	}


	void OnEnable()
	{
		_ChallengesMenu.ClearMenu();
		UiLoadingCursor.Show();

		//Needs n frames to adjust grid
		_Grid.DelayedReposition(null);

		HostSystem.Instance.InitiateHostChallenge();
		WSChallengeSystem.GetChallenges(OnGetChallenges, null);
	}

	public void OnClickSendChallenges()
	{
		GuiSingleton<UiPlayWithFriends>.Instance._WorldChallengesBtn.Set(true);
	}

	public void UpdateChallengesCount(int count)
	{
		_NoChallenges.SetActive(count == 0);
	}

	public void OnClickAddFriends()
	{
		UiAddFriends.ShowUi();
	}

	/// <summary>
	/// Fetches the list again, as on enable, so challenges of friends blocked meanwhile drop out.
	/// </summary>
	public void FriendStatusChanged()
	{
		_ChallengesMenu.ClearMenu();
		UiLoadingCursor.Show();
		WSChallengeSystem.GetChallenges(OnGetChallenges, null);
	}
}
