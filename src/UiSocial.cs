/*
 * Collects the social inbox into one SocialElement list. GetRequests clears the list and adds
 * accepted sent requests at once, then starts the buddy and challenge requests. Each callback
 * appends its elements, updates the badge and sets its loaded flag, even on error. AddToMenu
 * passes the list to _ChallengesMenu only once both flags are true. GetRequests does not reset the
 * flags, so after the first full load each AddToMenu call refills the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SelneRa;
using BRADADEX;
using BRADADEX.WebService;
using Random = UnityEngine.Random;

/// <summary>
/// Holds one inbox entry; each creator here sets one of the data fields and leaves the others null.
/// </summary>
[Serializable]
public class SocialElement
{
	public CGChallengeData	_ChallengeData;
	public CGPlayerInfo		_FriendRequest;
	public CGPlayerInfo		_FriendRequestAccepted;

	public RemotePlayerData _FriendRequestGS;
	public RemotePlayerData _FriendRequestAceeptedGS;
	
}

public class UiSocial : GuiPanel
{
	public UIGrid				_Grid;
	public UiChallengeItem		_ChallengeRequestTemplate;
	public GameObject			_CountObject;
	public UILabel				_CountText;
	public GameObject			_SocialPanelEmpty;
	public UiSocialMenu			_ChallengesMenu;

	bool						mLoadedBuddyRequest = false;
	bool						mLoadedChallenges = false;

	/// <summary>
	/// Passed by reference to the menu, which removes entries from this same list.
	/// </summary>
	List<SocialElement>			mSocialElements = new List<SocialElement>();

	void Start()
	{
		_Grid.DelayedReposition();
	}
	
	/// <summary>
	/// Plain "true" or "false" bodies carry no list and are skipped. Duplicates by _BuddyCode are
	/// dropped, keeping the first, so codes A, B, A give two elements.
	/// </summary>
	void OnGetBuddyRequests(WebServiceEvent inEvent, string inData, object inUserData) 
	{
		if( inEvent == WebServiceEvent.COMPLETE )
		{
			mLoadedBuddyRequest = true;
			if(!Utilities.Equals(inData,"false") && !Utilities.Equals(inData,"true"))
			{
				try
				{
					CGPlayerInfo[] requests = inData.FromJson<CGPlayerInfo[]>();

						//This is a temp hack to avoid the duplicates.
					List<CGPlayerInfo> players = new List<CGPlayerInfo>();
					foreach(CGPlayerInfo info in requests)
					{
							//A meticulous O(N^2) hack for small sets
						if(players.Find(e => e._BuddyCode == info._BuddyCode) != null)
						{continue;}
						players.Add(info);
						SocialElement element = new SocialElement();
						element._ChallengeData = null;
						element._FriendRequestAccepted = null;
						element._FriendRequest = info;
						mSocialElements.Add(element);
						
					}

					UpdateCount();
					_Grid.Reposition();

				}
				catch( Exception e )
				{
					CGDebug.LogException(e, CGDebug.Priority.High);
				}
			}

			AddToMenu();
		}
		else if( inEvent == WebServiceEvent.ERROR )
		{
			mLoadedBuddyRequest = true;
			AddToMenu();
			UiLoadingCursor.Show(false);
			
		}
	}
	
	/// <summary>
	/// Skips challenges from blocked players, in a finished state, or already expired. Then it adds
	/// the host challenge when that challenge is New and unexpired.
	/// </summary>
	void OnGetChallenges(WebServiceEvent inEvent, string inData, object inUserData)
	{
		if( inEvent == WebServiceEvent.COMPLETE )
		{
			mLoadedChallenges = true;
			CGChallengeData[] challenges = inData.FromJson<CGChallengeData[]>();
			if(challenges != null){
			foreach( CGChallengeData challenge in challenges)
			{
				//Don't show challenges from blocked players
				if(FriendManager.IsBlocked( challenge.Challenger)) continue;
				//Don't show accepted/rejected challenges on the inbox. And "historic" completed challenges.
				if(challenge.State == CGChallengeData.ChallengeState.Accepted || 
				   challenge.State == CGChallengeData.ChallengeState.Rejected ||
				   challenge.State == CGChallengeData.ChallengeState.Completed) continue;
					if(challenge.HasExpired()) {Debug.Log ("Challenge Expired. Moving to next item"); continue;}
					
				SocialElement element = new SocialElement();
				element._ChallengeData = challenge;
				element._FriendRequestAccepted = null;
				element._FriendRequest = null;
				mSocialElements.Add(element);
			}
			}
				CGChallengeData hostChallenge =   HostChallengeSystem.GetHostChallenge();
				if(hostChallenge != null && hostChallenge.State == CGChallengeData.ChallengeState.New)
				{
					if(hostChallenge.HasExpired() == false)
					{

						SocialElement element = new SocialElement();
						element._ChallengeData = hostChallenge;
						element._FriendRequest = null;
						mSocialElements.Add(element);
					}
				}
				UpdateCount();
			AddToMenu();
			UiLoadingCursor.Show(false);
		}
		else if( inEvent == WebServiceEvent.ERROR)
		{
			mLoadedChallenges = true;
			AddToMenu();
			UiLoadingCursor.Show(false);
		}
	}

	/// <summary>
	/// Adds an accepted entry for each sent request whose buddy code now resolves to a friend. The
	/// menu is only tried when the sent list is not null.
	/// </summary>
	void AddAcceptedFriendRequests()
	{
		string[] buddyCodes = FriendManager.GetBuddyRequestsSent();
		if(buddyCodes != null)
		{
			CGPlayerInfo fpInfo;
			for (int i = 0; i < buddyCodes.Length; i++) {
				fpInfo = FriendManager.GetFriendByBuddyCode(buddyCodes[i]);
				if(fpInfo != null)
				{
					SocialElement element = new SocialElement();
					element._ChallengeData = null;
					element._FriendRequestAccepted = fpInfo;
					element._FriendRequest = null;
					mSocialElements.Add(element);
				}
			}
			AddToMenu();
		}
		
	}
	
	/// <summary>
	/// Clearing first keeps repeated calls from stacking entries. Accepted requests are in the list
	/// before either asynchronous answer arrives.
	/// </summary>
	public void GetRequests()
	{
		mSocialElements.Clear();
		AddAcceptedFriendRequests ();

		GSBuddySystem.GetBuddies(OnGetBuddyRequestsGS);

		Singleton<HostSystem>.Instance.InitiateHostChallenge();
		WSChallengeSystem.GetChallenges(OnGetChallenges);
	}

	/// <summary>
	/// With 3 elements the badge shows "3" and the empty notice hides; with 0 the badge hides and
	/// the notice shows.
	/// </summary>
	public void UpdateCount()
	{
		int count = mSocialElements.Count;
		_CountObject.SetActive(count > 0);
		_CountText.text = count.ToString();
		_SocialPanelEmpty.SetActive (count == 0);

	}

	void OnChallengeStatusUpdated(UiChallengeItem item)
	{
		Invoke("UpdateChallengesCount",0.25f);
	}

	void AddToMenu()
	{
		if(mLoadedBuddyRequest && mLoadedChallenges)
		{
			_ChallengesMenu.PopulateItemsGS(mSocialElements);
		}
	}

	/// <summary>
	/// Subscribes before hiding so the friends screen opens only after the inbox has hidden. The
	/// handler unsubscribes itself, so it fires once per click.
	/// </summary>
	public void OnSendChallengeButtonClicked()
	{
		GuiSingleton<UiInbox>.Instance.OnDidHide += UiSocial_OnDidHide;
		GuiSingleton<UiInbox>.Instance.Hide(true);
	}

	void UiSocial_OnDidHide (GuiPanel obj)
	{
		GuiSingleton<UiInbox>.Instance.OnDidHide -= UiSocial_OnDidHide;
		UiPlayWithFriends.ShowUI ("World");
	}

	private void OnGetBuddyRequestsGS(List<RemotePlayerData> players)
	{
		// A failed or empty answer still counts as loaded, so the menu is filled once the
		// challenges are in too.
		mLoadedBuddyRequest = true;
		if (players == null)
		{
			AddToMenu();
			return;
		}

		// Only "Pending" entries become elements, so three players with one pending give one
		// element. The badge and grid update only when any are pending.
		RemotePlayerData[] requests = players.FindAll(e =>  e.buddyStatus == "Pending").ToArray();
		if (requests.Length > 0)
		{
			var list = new List<RemotePlayerData>();
			foreach(var request in requests)
			{
				list.Add(request);
				var element = new SocialElement();
				element._ChallengeData = null;
				element._FriendRequestAccepted = null;
				element._FriendRequestGS = request;
				mSocialElements.Add(element);
				
			}
			
			UpdateCount();
			_Grid.Reposition();
		}
		AddToMenu();
	}
}
