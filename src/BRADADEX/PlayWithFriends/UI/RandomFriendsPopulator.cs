/*
 * Fills a grid with "add someone new" templates for random players fetched from the buddy service.
 * Populate requests mRandomPlayersToPopulate players through GSBuddySystem.GetRandomPlayers. A
 * non-empty result clears the grid, instantiates one template per returned player, records it in
 * mRandomPlayersTemplate and repositions immediately. When a template reports back through
 * OnReceive with itself as the first argument, it is dropped from the list and the grid is
 * repositioned after a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using BRADADEX.WebService;

namespace BRADADEX.PlayWithFriends.UI
{
    public class RandomFriendsPopulator : MonoBehaviour, IFriendsPopulator, IFriendTemplateEventReceiver
    {
        #region Editor Fields
        [SerializeField]
        private UIAddSomeoneNewTemplate mAddSomeoneNewTemplatePrefab = null;

        [SerializeField]
        private UIGrid mRandomPlayersPopulationGrid = null;

        [SerializeField]
        private int mRandomPlayersToPopulate = 4;
        #endregion

        #region Private Fields
        /// <summary>
        /// Tracks live templates so that OnReceive can remove the one that reported back.
        /// </summary>
        private List<IFriendTemplate> mRandomPlayersTemplate;
        #endregion

        #region Public Methods
        public void Populate()
        {
            FetchAndAddRandomPlayers();
        }

        public void Populate(List<RemotePlayerData> remotePlayers)
        {
            //Do nothing. This populates from database.
        }

		public void RepositionPopulationGrid(bool withDelay)
		{
			if (mRandomPlayersPopulationGrid) 
			{
				if (withDelay)
					mRandomPlayersPopulationGrid.DelayedReposition ();
				else
					mRandomPlayersPopulationGrid.Reposition();
			}
		}

        /// <summary>
        /// Expects the sending template as eventCode[0]; any other first argument is ignored and
        /// the grid is left alone.
        /// </summary>
        public void OnReceive(params object[] eventCode)//Where eventSender will be passed in to tell who is marked for destruction
        {
            //Once the eventCode called, remove the template associated with that eventCode.
            if (eventCode[0] is IFriendTemplate)
            {
                // UIAddSomeoneNewTemplate destroys its own GameObject after calling this, so this
                // method only forgets the template and closes the gap in the grid.
                mRandomPlayersTemplate.Remove(eventCode[0] as IFriendTemplate);
				RepositionPopulationGrid (true);
            }
        }
        #endregion

        #region Private Methods
        void ResetGrid()
        {
            if(mRandomPlayersPopulationGrid != null)
                NGUITools.DestroyChildren(mRandomPlayersPopulationGrid.transform);
        }

        void InitRandomPlayersList()
        {
            if(mRandomPlayersTemplate == null)
            {
                mRandomPlayersTemplate = new List<IFriendTemplate>();
            }
        }

        void FetchAndAddRandomPlayers()
        {
            if (mAddSomeoneNewTemplatePrefab)
            {
                GSBuddySystem.GetRandomPlayers(mRandomPlayersToPopulate, (randomPlayersList) =>
                {
                    if (randomPlayersList != null)
                    {
						if (randomPlayersList.Count > 0) 
						{
							// The list is created lazily on the first non-empty result and then
							// kept across fetches.
							InitRandomPlayersList ();
							AddRandomPlayers (randomPlayersList);
						}
                    }
                });
            }
            else
            {
                Debug.LogWarning("Your are trying to populate the friendslist but the UIAddSomeoneNewTemplate prefab is null");
            }
        }

        List<RemotePlayerData> GetRandomFriendsList(List<RemotePlayerData> randomPlayersList)
        {
            List<RemotePlayerData> friendsList = null;
            int playersCount = randomPlayersList.Count;
            if (playersCount > 0)
            {
                friendsList = new List<RemotePlayerData>();
                for (int i = 0; i < playersCount; i++)
                {
                    IFriendTemplate t = mRandomPlayersTemplate.Find((p) => p.pPlayerData.buddyCode == randomPlayersList[i].buddyCode);
                    if (t == null)
                        friendsList.Add(randomPlayersList[i]);
                }
            }
            return friendsList;
        }

        void AddRandomPlayers(List<RemotePlayerData> randomPlayers)
        {
            // With no grid assigned, templates are instantiated with a null parent.
            GameObject population_parent = mRandomPlayersPopulationGrid != null ? mRandomPlayersPopulationGrid.gameObject : null;

            // Existing template objects are destroyed first, so each fetch replaces the visible
            // players rather than adding to them.
            ResetGrid();

            for (int i = 0; i < randomPlayers.Count; i++)
            {
				IFriendTemplate template = FriendTemplateInstantiator.Instantiate(mAddSomeoneNewTemplatePrefab.gameObject, randomPlayers[i].buddyCode, population_parent);
				template.UpdateTemplate(randomPlayers[i]);
				mRandomPlayersTemplate.Add(template);
            }
            RepositionPopulationGrid(false);
        }
        #endregion
    }
}
