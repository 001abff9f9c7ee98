using UnityEngine;
using SelneRa;
using BRADADEX.WebService;

namespace BRADADEX.PlayWithFriends.UI
{
    /// <summary>
    /// Random-player entry that sends a buddy request when tapped and removes itself on success.
    /// </summary>
    public class UIAddSomeoneNewTemplate : UIFriendsTemplateBase,IFriendTemplateEvent
    {
		#region Editor Fields
		[SerializeField]
		private AddBuddyResponseNotifier mNotifier = null;
		#endregion

		#region Public Methods
		public void OnEvent(IFriendTemplateEventReceiver eventReceiver)
        {
            //This is when the template is clicked. This function will be called by MonoBehaviorEventTrigger which requires this interface.
            if(eventReceiver != null)
            {
                // On failure nothing happens; the entry stays so the player can try again.
                GSBuddySystem.AddBuddy(pPlayerData.buddyCode, (response) => {
                    if(response)
                    {
                        // The receiver drops this template from its list before the object is
                        // destroyed below.
                        eventReceiver.OnReceive(this);//RandomFriends will receive that this buddycode is approved so finally remove it from self.
						//Once buddy request approved, let the user know when he gets to the screen
						if (mNotifier) 
						{
							mNotifier.Notify (response ? AddBuddyResponseCode.SUCCESS : AddBuddyResponseCode.FAILED);
						}
						else
						{
							Debug.LogWarning ("Notifier has not been set. Cant send message.");
						}
						// The populator does not destroy templates, so the template removes its
						// own object.
						Destroy (gameObject);//This is not the responsibility of RandomPlayer so he wont destoy this template, so this has to handle in its removal.

                    }
                });
            }
            else
            {
                Debug.LogError("RandomPlayers is null");
            }
        }
		#endregion
    }
}
