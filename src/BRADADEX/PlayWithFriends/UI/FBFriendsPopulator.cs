/*
 * Fills a grid with templates for Facebook friends who also appear in the buddy service. Populate
 * asks FacebookManager for friends only when logged in and a template prefab is set.
 * OnGetFBFriends turns the game friends into ID strings and passes them to
 * GSBuddySystem.GetFbBuddies; a non-empty result starts a coroutine that clears the grid,
 * instantiates one template per buddy and repositions. Templates call OnReceive after they act,
 * and that repositions the grid with a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using SelneRa.Facebook;
using BRADADEX.WebService;

namespace BRADADEX.PlayWithFriends.UI
{
    public class FBFriendsPopulator : MonoBehaviour, IFriendsPopulator, IFriendTemplateEventReceiver
    {
        #region Editor Fields
        [SerializeField]
        private UIFriendsTemplateBase mFBFriendTemplate = null;

        [SerializeField]
        private UIGrid mFBFriendsPopulationGrid = null;
        #endregion



		#region Private Fields

		/// <summary>
		/// Lets at most one population pass run at a time; see OnGetFBFriends.
		/// </summary>
		Coroutine mPopulatorCoroutine = null;
        List<IFriendTemplate> mFBFriendTemplates;
		#endregion

		#region Public Methods
		public void Populate()
        {
            if(FacebookManager.pIsLoggedIn && mFBFriendTemplate != null)
            {
                FacebookManager.Instance.GetFriends(OnGetFBFriends);
            }
        }

        public void Populate(List<RemotePlayerData> remotePlayers)
        {
            //Do not call this, as in this case it is not required. The particular FBFriendTemplate will handle it self.
        }

		public void RepositionPopulationGrid(bool withDelay)
		{
			if (mFBFriendsPopulationGrid != null) 
			{
				if (withDelay)
					mFBFriendsPopulationGrid.DelayedReposition ();
				else
					mFBFriendsPopulationGrid.Reposition ();
			}
		}

        public void OnReceive(params object[] eventCode)
        {
            //This function will take care of repositioning the friends buddy codes after the ones already in the game has been added.
			RepositionPopulationGrid(true);
        }

        #endregion

        #region Private Methods
        void OnGetFBFriends(bool success)
        {
            if(success)
            {
                if (mFBFriendTemplates == null)
                    mFBFriendTemplates = new List<IFriendTemplate>();

                if (mFBFriendsPopulationGrid != null)
                {
					// The old pass is stopped before the buddy request is sent, so it cannot keep
					// adding templates while the new request is pending.
					if (mPopulatorCoroutine != null)
						StopCoroutine (mPopulatorCoroutine);

					GSBuddySystem.GetFbBuddies(GetFbIdsFromFbFriends(FacebookManager.Instance.GameFriends), (buddies) => { 
						
						if (buddies != null) 
						{
							if (buddies.Count > 0) 
							{
								mPopulatorCoroutine = StartCoroutine (PopulateFBFriends (buddies));
							}
						}

					});
                }
				else
				{
					Debug.LogWarning ("FBFriendsPopulationGrid is not set.");
				}
            }
        }

		IEnumerator PopulateFBFriends(List<RemotePlayerData> buddies)
		{
			ClearGrid ();
			for (int i = 0; i < buddies.Count; i++)
			{
				//Instanciate template then update it
				IFriendTemplate fb_friend = FriendTemplateInstantiator.Instantiate (mFBFriendTemplate.gameObject, buddies[i].facebookId, mFBFriendsPopulationGrid.gameObject);
				fb_friend.UpdateTemplate (buddies [i]);
				//Add to FBtemplate list
				mFBFriendTemplates.Add (fb_friend);

                // Yields after items 0, 3, 6 and so on. For 7 buddies, item 0, then items 1 to 3,
                // then items 4 to 6 are created in three successive frames, and the grid is
                // repositioned in a fourth.
                if (i % 3 == 0)
                {
                    yield return null;
                }

            }
            // Repositions immediately once every template exists, unlike the delayed reposition
            // used when a single template reports back.
            RepositionPopulationGrid (false);
		}

		/// <summary>
		/// A null friend list gives an empty ID list rather than null.
		/// </summary>
		List<string> GetFbIdsFromFbFriends(List<User> FbFriends)
		{
			List<string> fbIDs = new List<string> ();
			if(FbFriends != null)
			{
				for (int i = 0; i < FbFriends.Count; i++) 
				{
					fbIDs.Add (FbFriends [i].ID);
				}
			}
			return fbIDs;
		}


		void ClearGrid()
		{
			if (mFBFriendsPopulationGrid != null) 
			{
				NGUITools.DestroyChildren (mFBFriendsPopulationGrid.transform);
			}
		}

        #endregion

	}
}
