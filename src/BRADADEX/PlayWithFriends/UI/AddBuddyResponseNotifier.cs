/*
 * Shows a localized result message for an add-buddy request. It looks up the response code in an
 * inspector-set table of code and message-key pairs, writes the text to a label, then activates
 * the animator's GameObject. Disable deactivates that same GameObject.
 */
using UnityEngine;

namespace BRADADEX.PlayWithFriends.UI
{
    [System.Serializable]
    public class AddBuddyResponses
    {
        [SerializeField]
        private AddBuddyResponseCode mResponseCode = AddBuddyResponseCode.SUCCESS;

        [SerializeField]
        private string mMessage = string.Empty;

        #region Properties
        public AddBuddyResponseCode pResponseCode { get { return mResponseCode; } }
        /// <summary>
        /// The field holds a localization key rather than display text, and it is translated on
        /// every read.
        /// </summary>
        public string pMessage { get { return Localization.Get(mMessage); } }        
        #endregion

    }
    public class AddBuddyResponseNotifier : MonoBehaviour
    {
        #region Editor Fields
        [SerializeField]
        private AddBuddyResponses[] mResponses = null;

        [SerializeField]
		private Animator mAnimator = null;

		[SerializeField]
		private UILabel mMessageLabel = null;
        #endregion

        #region Public Methods
        public void Notify(AddBuddyResponseCode responseCode)
        {
			SetNotificationMessage(responseCode);
			SetAnimatorState (true);
        }

        public void Disable()
        {
            DisableAnimator();
        }
        #endregion

        #region Private Methods
        string GetMessage(AddBuddyResponseCode responseCode)
        {
            // Linear search in which the first entry with a matching code wins. A null table or a
            // code with no entry yields an empty message, which clears the label.
            if(mResponses != null)
            {
                for (int i = 0; i < mResponses.Length; i++)
                {
                    if(mResponses[i].pResponseCode == responseCode)
                    {
                        return mResponses[i].pMessage;
                    }
                }
            }

            return string.Empty;
        }

		void SetNotificationMessage(AddBuddyResponseCode responseCode)
		{
			if (mMessageLabel) 
			{
				mMessageLabel.text = GetMessage (responseCode);
			}
			else
			{
				Debug.LogWarning ("Message Label is null");
			}
		}

		void SetAnimatorState(bool setActive)
		{
			if (mAnimator) 
			{
				mAnimator.gameObject.SetActive (setActive);
			}
			else
			{
				Debug.LogWarning ("Animator is null");
			}
		}

		void DisableAnimator()
		{
			SetAnimatorState (false);
		}
        #endregion
    }
}
