/*
 * Icon for a special offer. Initialize shows either an active offer, with its name and a live
 * countdown, or a "coming soon" state that disables the button. For timer-type offers, a coroutine
 * counts down once a second from the offer's expiry minus server epoch time. At zero it removes
 * the offer from the player's offer map and tells the popup manager the offer has expired.
 */
using SelneRa;
using BRADADEX.WebService;
using UnityEngine;

/// <summary>
/// Class SpecialOfferIcon.
/// </summary>
public class SpecialOfferIcon : MonoBehaviour
{
    public Offer.Types type;
    [SerializeField]
    private UILabel timerLabel;
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private GameObject comingSoonGroup;
    [SerializeField]
    private GameObject comingSoonDisableGroup;
    [SerializeField]
    private UIButton specialOfferButton;

    private Offer offer;
    private long remainingTime;
    /// <summary>
    /// Kept so that a second Initialize stops the running countdown before starting a new one.
    /// Otherwise two coroutines would both decrement the timer.
    /// </summary>
    private Coroutine timerCoroutine;

    /// <summary>
    /// Initializes the specified offer.
    /// </summary>
    /// <param name="offer">The offer.</param>
    public void Initialize(Offer offer)
    {
        this.offer = offer;
        gameObject.SetActive(true);
        // A null offer, or any status other than active, shows the coming-soon state and starts no
        // timer.
        if(offer != null && offer.offerStatus.status == Offer.Status.active)
        {
            EnableComingSoon(false);
            if(null != timerCoroutine)
            {
                StopCoroutine(timerCoroutine);
            }
            timerCoroutine = StartCoroutine(UpdateExpiryTimer());
            SetOfferName();
        }
        else
        {
            EnableComingSoon(true);
        }
    }

    /// <summary>
    /// Updates the expiry timer and sets it to parent label
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator UpdateExpiryTimer()
    {
        // For other offer types, or an offer with no expiry value, the coroutine ends at once and
        // the timer label is left unchanged.
        if(offer.type == Offer.Types.playerTimer || offer.type == Offer.Types.localOnly)
        {
            if(offer.offerStatus.expires.HasValue)
            {
                // Example: an expiry of 1000 and an epoch time of 940 give 60. Each pass
                // decrements before it displays, so the label reads 59, 58 and so on down to 0,
                // then the loop ends. An offer that has already expired skips straight to the
                // expiry handling.
                remainingTime = offer.offerStatus.expires.Value - ServerTime.pEpochTime;
                while(remainingTime > 0)
                {
                    --remainingTime;
                    timerLabel.text = TimeUtilities.GetTimerString(remainingTime).ToString();
                    yield return new WaitForSeconds(1.0f);
                }
                // After the loop, this condition is always true, so expiry handling runs whenever
                // an expiry value exists.
                if(remainingTime <= 0)
                {
                    if(UserData.pPlayer.offers.ContainsKey(offer._id))
                    {
                        // The offer is removed only if the player's offer map still holds its id.
                        UserData.pPlayer.offers.Remove(offer._id);
                    }
                    //Fire event to indicate offer expired
                    SpecialOfferPopupManager.pInstance.OnOfferTimeExpiredCalled(offer._id);
                }
            }
        }
    }

    /// <summary>
    /// Uses GSConfiguration to retreive offer name and sets it to parent.
    /// </summary>
    private void SetOfferName()
    {
        string offerName = null;
        offerName = GSConfiguration.pVirtualGoods[offer._id].name;
        // A null or empty name leaves the label's existing text in place.
        if(!string.IsNullOrEmpty(offerName))
        {
            nameLabel.text = offerName;
        }
    }


    /// <summary>
    /// Enable the comingSoon group
    /// </summary>
    /// <param name="enable"></param>
    private void EnableComingSoon(bool enable)
    {
        // Each reference is optional. The button is disabled while coming soon, and the two groups
        // are switched only when both are assigned.
        if(null != specialOfferButton)
        {
            specialOfferButton.enabled = !enable;
        }
        if(null != comingSoonGroup && null != comingSoonDisableGroup)
        {
            comingSoonDisableGroup.SetActive(!enable);
            comingSoonGroup.SetActive(enable);
        }
    }
}
