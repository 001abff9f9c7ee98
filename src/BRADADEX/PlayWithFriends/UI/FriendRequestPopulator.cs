namespace BRADADEX.PlayWithFriends.UI
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using GameSparks.Api.Responses;
    using BRADADEX.WebService;

    /// <summary>
    /// Shows incoming buddy requests with Pending status, adding only those not already on screen.
    /// </summary>
    public class FriendRequestPopulator : MonoBehaviour, IFriendsPopulator, IFriendTemplateEventReceiver
    {
		#region Editor Fields
		[SerializeField]
        private UIFriendsTemplateBase mFriendRequestTemplatePrefab = null;

        [SerializeField]
        private UIGrid mFriendRequestsPopulationGrid = null;

        [SerializeField]
        private GameObject mFriendRequestsPopulationParent = null;
        #endregion

        #region Private Fields
		Coroutine mPopulatorCoroutine = null;
		List<IFriendTemplate> mPendingRequestTemplates;
		#endregion

		#region Public Methods
		public void Populate(List<RemotePlayerData> remotePlayers)
        {
            PopulateFriendRequests(remotePlayers);
        }


        public void Populate()
        {
            //Do Nothing
        }

		/// <summary>
		/// Always repositions immediately; the delay flag is ignored here.
		/// </summary>
		public void RepositionPopulationGrid(bool withDelay)
		{
			if (mFriendRequestsPopulationGrid) 
			{
				mFriendRequestsPopulationGrid.Reposition();
			}
			else
			{
				Debug.LogWarning ("FriendRequestPopulationGrid is not set.");
			}
		}

		/// <summary>
		/// Expects the request template as the first argument; other arguments change nothing.
		/// </summary>
		public void OnReceive(params object[] eventCode)
		{
			//Once the eventCode called, remove the template associated with that eventCode. Its being called in destroy function of templates. To ensure that the removal has been requested by the correct auth or not
			if(eventCode[0] is IFriendTemplate)
			{
				mPendingRequestTemplates.Remove(eventCode[0] as IFriendTemplate);
				RepositionPopulationGrid(true);
			}
		}
		#endregion

		#region Private Methods
		void InitPendingRequestTemplatesList()
		{
			if(mPendingRequestTemplates == null)
			{
				mPendingRequestTemplates = new List<IFriendTemplate> ();
			}
		}

        void PopulateFriendRequests(List<RemotePlayerData> remotePlayers)
        {
			if (mFriendRequestTemplatePrefab) 
			{
				if (remotePlayers != null)
				{
					if (remotePlayers.Count > 0)
					{
						InitPendingRequestTemplatesList();
						if (mPopulatorCoroutine != null)
							StopCoroutine(mPopulatorCoroutine);
						//Removed the set that are already present.
						List<RemotePlayerData> pendingRequestsList = GetPendingRequestList(remotePlayers);//So that we wont fetch the details again and again which are already on screen.
						// Null means nothing new is pending, so no fill is started.
						if (pendingRequestsList != null)
							mPopulatorCoroutine = StartCoroutine(PopulateRequests(pendingRequestsList));
					}
				}
			}
			else
			{
				Debug.LogWarning ("FriendRequestTemplatePrefab is not set.");
			}
        }

        /// <summary>
        /// Returns null when no new Pending entries are found, rather than an empty list.
        /// </summary>
        List<RemotePlayerData> GetPendingRequestList(List<RemotePlayerData> buddies)
        {
            List<RemotePlayerData> pendingList = null;
            for (int i = 0; i < buddies.Count; i++)
            {
                if (buddies[i].buddyStatus == BuddyStatuses.Pending)
                {
                    if (mPendingRequestTemplates.Count > 0)
                    {
                        //Check with buddyCode if this exists in the list we have. If not insert it to the buddy list that we fetchd from the server.
                        IFriendTemplate t = mPendingRequestTemplates.Find((p) => p.pPlayerData.buddyCode == buddies[i].buddyCode);
                        if (t == null)
                            AddBuddyToPendingList(ref pendingList, buddies[i]);
                    }
                    else
                    {
                        AddBuddyToPendingList(ref pendingList, buddies[i]);
                    }
                }
            }
            return pendingList;
        }

        /// <summary>
        /// Creates the list lazily so the caller can tell none from some.
        /// </summary>
        void AddBuddyToPendingList(ref List<RemotePlayerData> list, RemotePlayerData buddy)
        {
            if (list == null)
            {
                list = new List<RemotePlayerData>();
            }
            list.Add(buddy);
        }

		IEnumerator PopulateRequests(List<RemotePlayerData> pendingRequests)
		{
            int skipped = 0;
            for (int i = 0; i < pendingRequests.Count; i++)
            {
				//Instanciate friends template.
				IFriendTemplate request_template = FriendTemplateInstantiator.Instantiate(mFriendRequestTemplatePrefab.gameObject, string.Format("0-{0}", pendingRequests[i].buddyCode), mFriendRequestsPopulationParent);
				request_template.UpdateTemplate(pendingRequests[i]);
				mPendingRequestTemplates.Add(request_template);

                // Yields once every five templates so a long request list does not stall a single
                // frame.
                if (++skipped >= 5)
                {
                    skipped = 0;
                    yield return null;
                }
            }
			RepositionPopulationGrid(false);
		}
        #endregion
    }
}
