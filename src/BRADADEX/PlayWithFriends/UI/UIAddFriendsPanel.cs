/*
 * Panel for adding buddies by typed code. Showing it clears the code field and fills the
 * random-player suggestions. Submitting a code sends it upper-cased to GSBuddySystem.AddBuddy, and
 * the boolean result is shown through the notifier as SUCCESS or FAILED before the field is
 * cleared again.
 */
using UnityEngine;
using BRADADEX.WebService;

namespace BRADADEX.PlayWithFriends.UI
{
    public class UIAddFriendsPanel : UIFriendsPanelBase
    {
        #region Editor Fields
        [SerializeField]
        private RandomFriendsPopulator mRandomFriendsPopulator = null;
		[SerializeField]
		private AddBuddyResponseNotifier mNotifier = null;
        [SerializeField]
        private UIInput mBuddyCodeInput = null;

        #endregion

        #region Public Methods
        public override void Show()
        {
            base.Show();
            ResetBuddyCodeInputText();
			PopulateRandomFriends ();
        }

        public void OnAddBuddy(string code)
        {
            // OnAddBuddyResponse handles both the service result and the immediate false given for
            // an empty code.
            AddBuddy(code, OnAddBuddyResponse);
        }

        public void OnShareBuddyCode()
        {
        }
        #endregion

        #region Unity Flow
        void OnEnable()
		{
			//Whenever this panels gets active after it was disabled, disable the notifier showing the status of the request
			DisableNotifier ();
		}
        #endregion

        #region Private Methods
        void AddBuddy(string code, System.Action<bool> response)
        {
            if (!string.IsNullOrEmpty(code))
            {
                // Codes are sent upper-cased, so "ab12cd" is sent as "AB12CD".
                GSBuddySystem.AddBuddy(code.ToUpper(), response);
            }
            else
            {
                // A null or empty code never reaches the service. The callback gets false at once,
                // which shows the FAILED message.
                if (response != null)
                    response(false);
            }
        }

        void OnAddBuddyResponse(bool response)
        {
			if (mNotifier) 
			{
				mNotifier.Notify (response ? AddBuddyResponseCode.SUCCESS : AddBuddyResponseCode.FAILED);
                // The field is cleared only when a notifier exists, so without one the typed code
                // stays in place.
                ResetBuddyCodeInputText();
            }
            else
            {
                Debug.LogWarning("Notifier has not been set. Cant send message.");
            }
        }

        void ResetBuddyCodeInputText()
        {
            if(mBuddyCodeInput)
            {
                mBuddyCodeInput.value = string.Empty;
                // Besides emptying the value, the label is given a fixed placeholder string.
                if (mBuddyCodeInput.label != null)
                    mBuddyCodeInput.label.text = "0000000";
            }
            else
            {
                Debug.LogWarning("BuddyCode Input is not set.");
            }
        }

        void PopulateRandomFriends()
        {
			if (mRandomFriendsPopulator) 
			{
				mRandomFriendsPopulator.Populate ();
			}
			else
			{
				Debug.LogWarning ("RandomFriendPopulator has not been set yet.");
			}
        }

		void DisableNotifier()
		{
			if (mNotifier) 
			{
				mNotifier.Disable ();
			}
			else
			{
				Debug.LogWarning ("Notifier has not been set. Cant disable it.");
			}
		}
        #endregion


    }
}
