using UnityEngine;

/// <summary>
/// The tutorial overlay of a match: the hand that shows the swipe, its animator, and the extra
/// objects a tutorial step shows.
/// </summary>
public class UITutorialPanel : MonoBehaviour
{
    public GameObject _HandSwipeSimulator;
    public Animator _HandAnimator;

    private GameObject[] mOverlayObjects;

    public GameObject pHandSwipeSimulator
    {
        get { return _HandSwipeSimulator; }
    }

    public Animator pHandAnimator
    {
        get { return _HandAnimator; }
    }

    /// <summary>
    /// Shows inObjects in place of the objects shown before (null hides them all).
    /// </summary>
    public void ShowOverlayObjects(GameObject[] inObjects)
    {
        if (mOverlayObjects != null)
        {
            foreach (GameObject obj in mOverlayObjects)
            {
                if (obj != null)
                    obj.SetActive(false);
            }
        }

        mOverlayObjects = inObjects;

        if (mOverlayObjects != null)
        {
            foreach (GameObject obj in mOverlayObjects)
            {
                if (obj != null)
                    obj.SetActive(true);
            }
        }
    }
}
