/*
 * Tracks a mana total from 0 up to two full units and shows it as a row of progress bars plus a
 * 0X, 1X or 2X label. Goal scores add mana, match start resets it to one full unit, and
 * CanConsumeAbilityAndUse spends one unit. After each change CalculateAbilityProgress splits the
 * total into per-bar fill targets and raises OnManaFullOrLow. When the total has moved, it also
 * enables the component so Update animates the bars one at a time, forward on a gain and backward
 * on a loss. Update then sets the label and disables itself.
 */
using UnityEngine;
using System;
using TalmeVia.GamePlay.TurnBased;
using SelneRa.Gameplay;

public class UIAbilityProgressTracker : MonoBehaviour
{
    /// <summary>
    /// Raised on every recalculation as (at least one full unit, at least two full units); for
    /// example 150 mana sends (true, false).
    /// </summary>
    public static Action<bool, bool> OnManaFullOrLow;
    #region private variables
    [SerializeField]
    private UIProgressBar[] mAbiltyProgressBar;
    [SerializeField]
    private float mTotalMana = 100;
    [SerializeField]
    private GameObject mContainerHighliter;
    [SerializeField]
    private UILabel mLbl1X;
    [SerializeField]
    private UILabel mLbl2X;
    [SerializeField]
    private UILabel mLbl0X;

    /// <summary>
    /// Total at the last recalculation; comparing it with mTotalMana decides whether the bars
    /// animate and in which direction.
    /// </summary>
    private float mLastMana;
    private const float mFullMana = 100;
    /// <summary>
    /// Index of the bar Update is animating; it walks up or down the array, and Update stops once
    /// it leaves the valid range.
    /// </summary>
    private int mCurrentTarget = 1;

    private bool isReverse = false;
    private float mAnimTime;

    /// <summary>
    /// Target fill per bar in mana units (0 to 100); CalculateAbilityProgress never writes index 0,
    /// so it stays 0.
    /// </summary>
    private float[] mAbilityProgress = new float[3];
    #endregion


    #region public variables
    public float pTotalMana
    {
        get
        {
            return mTotalMana;
        }
    }
    #endregion

    #region MonoBehaviour override methods
    private void Awake()
    {
        Goal.OnGoal += Goal_OnGoal;
        TurnbasedPunListener.OnMatchStart += OnMatchStart;
        ScenarioLogic.OnScenarioStart += OnScenarioStart;

        SetInitialPosition();
        // Setting mLastMana first means the next call only computes targets and raises the event,
        // without starting an animation.
        mLastMana = mTotalMana;
        CalculateAbilityProgress(true);

        for (int iCount = 0; iCount < mAbiltyProgressBar.Length; iCount++)
        {
            mAbiltyProgressBar[iCount].gameObject.SetActive(false);
        }

        if (mAbiltyProgressBar.Length != mAbilityProgress.Length)
        {
            Debug.LogError("UIAbilityProgressBar mAbiltyProgressBar.length and mAbilityProgress.length must match");
        }

    }

    private void OnDestroy()
    {
        Goal.OnGoal -= Goal_OnGoal;
        TurnbasedPunListener.OnMatchStart -= OnMatchStart;
        ScenarioLogic.OnScenarioStart -= OnScenarioStart;
    }

    private void Update()
    {
        // Ends the pass once the index has left the array at either end or the lerp factor has
        // passed 1, then shows the label for the final total.
        if (mAnimTime > 1.0f || mCurrentTarget < 0 || mCurrentTarget > mAbiltyProgressBar.Length - 1)
        {
            SetPowerBarStatus();
            enabled = false;
            return; // do nothing
        }
        if (mAbiltyProgressBar[mCurrentTarget].value == 0.0f)
        {
            mAbiltyProgressBar[mCurrentTarget].gameObject.SetActive(mCurrentTarget == 0);
        }
        else
        {
            mAbiltyProgressBar[mCurrentTarget].gameObject.SetActive(true);
        }

        if (mAbiltyProgressBar[mCurrentTarget].value != mAbilityProgress[mCurrentTarget] / (float)mFullMana)
        {
            // Steps toward the target with a lerp factor that grows 0.05 per frame, so the steps
            // get larger and the bar reaches the target by a factor of 1.
            mAbiltyProgressBar[mCurrentTarget].value =
                Mathf.Lerp(mAbiltyProgressBar[mCurrentTarget].value, mAbilityProgress[mCurrentTarget] / (float)mFullMana, mAnimTime);

            // decimal value whose change wont be visible on bar
            if (Mathf.Abs(mAbiltyProgressBar[mCurrentTarget].value - mAbilityProgress[mCurrentTarget] / (float)mFullMana) < 0.01f)
            {
                mAbiltyProgressBar[mCurrentTarget].value = mAbilityProgress[mCurrentTarget] / (float)mFullMana;
            }
            mAnimTime += 0.05f;
        }
        else
        {
            // The current bar has reached its target, so move to the next one in the animation
            // direction and restart the lerp factor.
            if (isReverse)
            {
                mCurrentTarget--;
            }
            else
            {
                mCurrentTarget++;
            }
            mAnimTime = 0.0f;
        }

    }
    #endregion

    #region private methods

    private void SetPowerBarStatus()
    {
        // Picks the label by whole units: for example 150 shows 1X, 200 or more shows 2X, and
        // under 100 shows 0X.
        if (mTotalMana >= mFullMana && mTotalMana < mFullMana + mFullMana)
        {
            mLbl1X.gameObject.SetActive(true);
            mLbl2X.gameObject.SetActive(false);
            mLbl0X.gameObject.SetActive(false);
        }
        else if (mTotalMana >= mFullMana + mFullMana)
        {
            mLbl1X.gameObject.SetActive(false);
            mLbl2X.gameObject.SetActive(true);
            mLbl0X.gameObject.SetActive(false);
        }
        else
        {
            mLbl1X.gameObject.SetActive(false);
            mLbl2X.gameObject.SetActive(false);
            mLbl0X.gameObject.SetActive(true);
        }
    }

    private void OnScenarioStart(string inScenarioName, bool isClimaxShot)
    {
        CalculateAbilityProgress(false);
    }

    private void SetInitialPosition()
    {
        for (int iCount = 0; iCount < mAbiltyProgressBar.Length; iCount++)
        {
            // Bar 1 starts full and shown, matching the one full unit set at match start; the
            // others start empty and hidden.
            if (iCount == 1)
            {
                mAbiltyProgressBar[iCount].value = 1f;
                mAbiltyProgressBar[iCount].gameObject.SetActive(true);
            }
            else
            {
                mAbiltyProgressBar[iCount].value = 0f;
                mAbiltyProgressBar[iCount].gameObject.SetActive(false);
            }
        }
    }
    private void OnMatchStart()
    {
        mTotalMana = mFullMana;
        // Passing false leaves the component disabled, and SetInitialPosition then sets the bars
        // directly instead of animating them.
        CalculateAbilityProgress(false);
        SetPowerBarStatus();
        SetInitialPosition();
    }

    private void CalculateAbilityProgress(bool needAnimation = true)
    {
        float currentManaCalculated = mTotalMana;

        // Fills bars from index 1 with up to one unit each and carries the rest forward; for
        // example 150 gives bar 1 = 100 and bar 2 = 50.
        for (int iCount = 1; iCount < mAbilityProgress.Length; iCount++)
        {
            if (currentManaCalculated > mFullMana)
            {
                mAbilityProgress[iCount] = mFullMana;
            }
            else
            {
                mAbilityProgress[iCount] = currentManaCalculated;
            }

            currentManaCalculated = Mathf.Clamp(currentManaCalculated - mFullMana, 0, (mFullMana * mAbilityProgress.Length) - 1);
        }
        if (mLastMana != mTotalMana)
        {
            // A gain animates from bar 1 upward and a loss from the last bar downward, so bars
            // fill and drain in order.
            if (mLastMana < mTotalMana)
            {
                mCurrentTarget = 1;
                isReverse = false;
            }
            else
            {
                isReverse = true;
                mCurrentTarget = mAbilityProgress.Length - 1;
            }
            mAnimTime = 0;
            mLastMana = mTotalMana;
            if (needAnimation)
            {
                enabled = true;
            }
        }

        if (OnManaFullOrLow != null)
        {
            if (mTotalMana < mFullMana)
            {
                OnManaFullOrLow(false, false);
            }
            else if(mTotalMana >= mFullMana && mTotalMana < (mFullMana + mFullMana))
            {
                OnManaFullOrLow(true, false);
            }
            else if(mTotalMana >= (mFullMana + mFullMana))
            {
                OnManaFullOrLow(true, true);
            }
        }
    }

    private void Goal_OnGoal(Rigidbody obj)
    {
        // In the two turn-based match types only the local player's own goals add mana; in other
        // types every goal does. With three bars the total is clamped to 200.
        if (StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || StageManager.CurrentMatchType == MatchData.Type.TurnbasedTargetShooting)
        {
            if (PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn)
            {
                mTotalMana = Mathf.Clamp(mTotalMana + StageManager.matchStateData.GetLastShotScore(), 0, (mAbilityProgress.Length - 1) * mFullMana);
                CalculateAbilityProgress();
            }
        }
        else
        {
            mTotalMana = Mathf.Clamp(mTotalMana + StageManager.matchStateData.GetLastShotScore(), 0, (mAbilityProgress.Length - 1) * mFullMana);
            CalculateAbilityProgress();
        }
    }
    #endregion

    #region public methods
    public bool CanConsumeAbilityAndUse()
    {
        // Spends one full unit when available, which triggers a backward animation; otherwise
        // returns false and changes nothing.
        if (mTotalMana >= mFullMana)
        {
            mTotalMana -= mFullMana;
            CalculateAbilityProgress();
            return true;
        }
        return false;
    }
    #endregion
}
