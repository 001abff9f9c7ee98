using UnityEngine;
using SelneRa;
using BRADADEX.WebService;

namespace BRADADEX.PlayWithFriends.UI
{
    /// <summary>
    /// Facebook friend entry that adds the friend as a buddy when tapped.
    /// </summary>
    public class FBFriendTemplate : UIFriendsTemplateBase,IFriendTemplateEvent
    {
        #region Public Methods
        public void OnEvent(IFriendTemplateEventReceiver eventReceiver)
        {
			GSBuddySystem.AddFBBuddy(pPlayerData.facebookId, (success) => 
			{
				if(success)
				{
					//Once FB friend is added, destroy the object so that buddycode requests wont overlap it. If its destroyed then it wont overlap and will adjust itself.
					if (this != null && gameObject != null) 
					{
						Destroy (gameObject);
					}

					if (eventReceiver != null)
					{
						// Sends an empty argument array, so receivers must not read the first
						// element.
						eventReceiver.OnReceive (new object[]{ });
					}
				}
			});
        }
        #endregion

    }
}
