/*
 * Loads a ScoringSetup asset and runs a combo multiplier from it. The static load copies the
 * points for score ranges 1 to 3 into ScenarioScoreRecord's shared fields. Each ScoringSystem
 * instance then tracks a whole multiplier and a fractional progress bar: OnGoal fills the bar,
 * OnMiss cuts the multiplier by a penalty, and OnShotRetake restores the values saved by the last
 * of these calls. LoadScoreSetup must have completed before OnGoal or OnMiss, since both read the
 * loaded setup without a null check.
 */
using UnityEngine;

public class ScoringSetup : ScriptableObject
{
	[System.Serializable]
	public class PointsAndComboFill
	{
		public int _Points;
		[Range(0,1)]
		public float _ComboProgress;
	}

	/// <summary>
	/// Indexed by score range, so the load below needs at least four entries; OnGoal treats the
	/// last index as a corner goal.
	/// </summary>
	public PointsAndComboFill[] _ScorePoints;
	public int _MaxCombo;
	public int _PenaltyComboReduction;
}

public class ScoringSystem
{
	private static ScoringSetup mScoreSetup;

	private int mCurrentMultiplier = 1;
	private float mMultiplierInProgress = 1.0f;
	private int mPreviousMultiplier = 1;
	private float mComboBonus;

	private float mPreviousShotMultiplayerProgress;

	public static ScoringSetup pScoreSetup
	{
		get{
			return mScoreSetup;
		}
	}

	public int pCurrentMultiplier
	{
		get{
			return mCurrentMultiplier;
		}
		set{
			mCurrentMultiplier = value;
		}
	}

	public float pMultiplierInProgress
	{
		get{
			return mMultiplierInProgress;
		}
		set{
			mMultiplierInProgress = value;
		}
	}

	public static void LoadScoreSetup()
	{
		SelneRa.ResourceManager.Load("configassets/ScoringSystem", OnSettingLoadEvent, SelneRa.ResourceManager.ResourceType.Object, null, true);
	}

	static void OnSettingLoadEvent(SelneRa.ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
	{
		if (inEvent == SelneRa.ResourceEvent.COMPLETE)
		{
			mScoreSetup = inObject as ScoringSetup;

            // dirty assign needs to be done due to game's data persistence nature
            ScenarioScoreRecord._InnerGoalScore = mScoreSetup._ScorePoints[1]._Points;
            ScenarioScoreRecord._MidGoalScore = mScoreSetup._ScorePoints[2]._Points;
            ScenarioScoreRecord._OuterGoalScore = mScoreSetup._ScorePoints[3]._Points;
		}
		else if (inEvent == SelneRa.ResourceEvent.ERROR)
		{
			Debug.Log("Failed to loading scoring system");
		}
	}

	public static int GetMaxComboAllowed()
	{
		if (mScoreSetup == null)
		{
			Debug.LogError("Scoring system is not yet ready");
			// Falls back to 1 while the setup is not loaded.
			return 1;
		}
		return mScoreSetup._MaxCombo;
	}

	public void Init()
	{
		ResetToDefault();
	}

	public void OnGoal(int pointIndex, bool isByBot = false)
	{
        mPreviousMultiplier = mCurrentMultiplier;

		// The check uses progress from earlier shots, so a full bar promotes on the next goal,
		// e.g. multiplier 1 with progress 2.0 becomes 2 before this goal's fill is added.
		if (mCurrentMultiplier < mScoreSetup._MaxCombo && 
			(mMultiplierInProgress - mCurrentMultiplier) >= 1.0f)
		{
			mCurrentMultiplier += 1;
        }

		if (mScoreSetup._ScorePoints.Length - 1 == pointIndex && !isByBot)
		{
			SelneRa.Gameplay.Achievements.CGAchievementManager
				.SetAchievement(SelneRa.Gameplay.Achievements.AchievementType.CornerGoals, 1);
		}

        float comboBonus = mComboBonus;
        if (comboBonus > 0.0f)
        {
            // The bonus is a percentage of the range's fill, e.g. fill 0.4 with bonus 50 adds 0.6.
            comboBonus = (mScoreSetup._ScorePoints[pointIndex]._ComboProgress + (mScoreSetup._ScorePoints[pointIndex]._ComboProgress * (comboBonus / 100.0f)));
        }
        else
        {
            comboBonus = mScoreSetup._ScorePoints[pointIndex]._ComboProgress;
        }

        mPreviousShotMultiplayerProgress = mMultiplierInProgress;
        mMultiplierInProgress += comboBonus;

		// Progress never goes above _MaxCombo.
		if (mMultiplierInProgress > mScoreSetup._MaxCombo)
		{
			mMultiplierInProgress = mScoreSetup._MaxCombo;
		}
	}

	public void OnMiss()
	{
		// A full bar still promotes before the penalty applies.
		if ((mMultiplierInProgress - mCurrentMultiplier) >= 1.0f)
		{
			mCurrentMultiplier += 1;
		}

        mPreviousMultiplier = mCurrentMultiplier;
		mPreviousShotMultiplayerProgress = mMultiplierInProgress;
		// Example: multiplier 3 with progress 3.5 and penalty 2 drops to 1, floored at 1, and
		// progress resets to 1.0.
		mCurrentMultiplier -= mScoreSetup._PenaltyComboReduction;

		if (mCurrentMultiplier < 1)
		{
			mCurrentMultiplier = 1;
		}

		mMultiplierInProgress = mCurrentMultiplier;
	}

	public void OnShotRetake(bool inGoalHappened)
	{
		// Only one step of history is kept, so two retakes in a row restore the same values.
		mCurrentMultiplier = mPreviousMultiplier;
		mMultiplierInProgress = mPreviousShotMultiplayerProgress;
	}

	public void ResetToDefault()
	{
		mCurrentMultiplier = 1;
		mMultiplierInProgress = 1.0f;
		mPreviousMultiplier = 1;
		mComboBonus = 0.0f;
		mPreviousShotMultiplayerProgress = 0.0f;
	}

	public void SetComboBonus(float inPercentage)
	{
		// Zero or negative input is ignored; only ResetToDefault clears the bonus.
		if (inPercentage > 0.0f)
		{
			mComboBonus = inPercentage;
		}
	}
}
