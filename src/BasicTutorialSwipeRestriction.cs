/*
 * Keeps the swipe guide lines of the basic shooting tutorial in step with its steps. Each named
 * shot step shows its own line after one second, and every kick hides all lines shortly after
 * impact. A missed goal brings back the hand animation and the active step's line. Once the
 * Congrats tutorial is complete, the component unsubscribes and destroys itself, or never starts
 * listening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicTutorialSwipeRestriction : MonoBehaviour
{
    [SerializeField]
    private Collider2D[] mFirstShotPathCollider;
    [SerializeField]
    private Collider2D[] mSecondShotPathCollider;
    [SerializeField]
    private Collider2D[] mThirdShotPathCollider;

    [SerializeField]
    private Collider2D[] mFirstShotEndCollider;
    [SerializeField]
    private Collider2D[] mSecondShotEndCollider;
    [SerializeField]
    private Collider2D[] mThirdShotEndCollider;

    [SerializeField]
    private Camera mCamera;

    [SerializeField]
    private UITexture mTexFirstShot;
    [SerializeField]
    private UITexture mTexSecondShot;
    [SerializeField]
    private UITexture mTexThirdShot;

    public UITexture pTexFirstShot { get { return mTexFirstShot; } }

    // Use this for initialization
    void Start()
    {
        // Players who already finished Congrats skip the restriction entirely; Destroy removes
        // only this component, not its GameObject.
        if (TutorialManager.Instance.IsTutorialComplete("Congrats"))
        {
            Destroy(this);
            return;
        }
        TutorialManager.Instance.OnTutorialFinsihed += OnTutorialFinished;
        TutorialManager.Instance.OnTutorialStarted += OnTutorialStarted;
        Goal.OnMiss += OnMiss;
        PrototypePlayer.OnKickImpactTrigger += OnKick;
    }

    private void OnMiss()
    {
        // After a miss, the hand swipe simulator reappears with the basic tutorial animation.
        // OnTutorialStarted is replayed for the active tutorial, so its line shows again after the
        // same one-second delay.
        if (!TutorialManager.Instance.IsTutorialComplete("Congrats"))
        {
            TutorialMatchManager.Instance._TutorialPanel.pHandSwipeSimulator.SetActive(true);
            TutorialMatchManager.Instance._TutorialPanel.pHandAnimator.SetInteger("SetTutorial", TutorialMatchManager._BasicTutAnimIndex);
            if (TutorialManager.Instance.GetTutorial(TutorialManager.Instance.pActiveTutorialName) != null)
            {
                OnTutorialStarted(TutorialManager.Instance.GetTutorial(TutorialManager.Instance.pActiveTutorialName));
            }
        }
        else
        {
            Goal.OnMiss -= OnMiss;
        }
    }

    private void OnKick()
    {
        // No line is passed, so every guide line is hidden 0.1 seconds after the kick.
        StartCoroutine(DisableAllLinesExcept(0.1f));
    }

    private void OnTutorialFinished(Tutorial inTutorial)
    {
        if (inTutorial.name == "Congrats")
        {
            PrototypePlayer.OnKickImpactTrigger -= OnKick;
            TutorialManager.Instance.OnTutorialFinsihed -= OnTutorialFinished;
            GameObject.Destroy(this);
        }
    }

    private void OnTutorialStarted(Tutorial inTutorial)
    {
        // Maps each shot step to its texture; any other tutorial name leaves the lines as they
        // are.
        if (inTutorial.name == "shoot_first_shot-2")
        {
            StartCoroutine(DisableAllLinesExcept(1.0f, mTexFirstShot.gameObject));
        }
        else if (inTutorial.name == "shoot_second_shot")
        {
            StartCoroutine(DisableAllLinesExcept(1.0f, mTexSecondShot.gameObject));
        }
        else if (inTutorial.name == "curve_intruction-2")
        {
            StartCoroutine(DisableAllLinesExcept(1.0f, mTexThirdShot.gameObject));
        }
    }

    IEnumerator DisableAllLinesExcept(float delay, GameObject go = null)
    {
        // Hides all three lines, then reactivates only go if one was given. For the second shot,
        // after 1 second the first and third lines stay hidden and the second shows.
        yield return new WaitForSeconds(delay);
        mTexFirstShot.gameObject.SetActive(false);
        mTexSecondShot.gameObject.SetActive(false);
        mTexThirdShot.gameObject.SetActive(false);

        if (go != null)
        {
            go.SetActive(true);
        }
    }
}
