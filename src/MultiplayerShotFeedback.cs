/*
 * Shows feedback for each shot in a multiplayer match. A goal raises a local streak that picks a
 * random localized cheer, shows the goal and, at chosen streak lengths, the streak object, and
 * replays the goal tweeners. A goal also spawns score particles a few frames later. A miss resets
 * the local streak and plays a random miss text with its tweeners. The local streak drives the
 * text, while the match-wide goalStreak in StageManager decides the streak object and the count
 * label.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MultiplayerShotFeedback : GuiPanel {

	/// <summary>
	/// Goal streak lengths at which the streak object is shown; a null or empty list falls back to
	/// showing it for any streak above 1.
	/// </summary>
	public List<int> _DisplayInARow = new List<int>() { 3, 5, 10};

	public UILabel streakCountLabel;
	public UILabel goalLabel;
	public GameObject successObject;
    public Anim3D _ScoreAnim;
    public GameObject _StreakObject;
	public UILabel missLabel;

    public GameObject _Particles;
    private ScoreParticles3D mScoreParticles;

	private UITweener[] successAnims;
	private UITweener[] missAnims;

	/// <summary>
	/// Rows are streak levels; the columns are three interchangeable localization keys, and one is
	/// picked at random.
	/// </summary>
	private string[,] _streakText;
	private string[] mMissText;
	private int mStreak;


	void Start () {
		successAnims = successObject.GetComponents<UITweener>();
		missAnims = missLabel.gameObject.GetComponents<UITweener>();

		_streakText = new string[,] {
            {"goal", "goal", "goal"},
            {"keep_it_going", "way_to_go", "sweet"},
            {"greatGoing", "sweet", "keep_it_going"},
			{"fantastic", "amazing", "unbelievable"},
			{"excellent", "unbelievable", "marvelous"},
			{"incredible", "marvelous", "beautiful"},
			{"beautiful", "amazeballs", "incredible"},
			{"unreal", "unbelievable", "killin_it"},
			{"amazeballs", "killin_it", "extraordinary"},
            { "perfection", "perfection", "perfection" }
        };

		mMissText = new string[] {"miss", "tryAgain", "oops"};

        if (_ScoreAnim != null)
        {
            _ScoreAnim.gameObject.SetActive(false);
            _ScoreAnim._OnAnimationDone.AddListener((Anim3D inAnimComp, string inAnimName) => { _ScoreAnim.gameObject.SetActive(false); });
        }

        missLabel.gameObject.SetActive(false);
        successObject.SetActive(false);
        _StreakObject.SetActive(false);
    }

	void OnEnable()
	{
		// The local streak restarts whenever the panel is re-enabled and whenever a shot misses.
		mStreak = 0;
	}

	public void HandleOnGoal(int inMultiplier, int inScore, bool showGoalText)
	{
        if (showGoalText)
        {
            if (inScore > 0)
            {
                // Only scoring goals count toward the local streak; a goal with zero score still
                // shows the goal object.
                mStreak++;
                if (goalLabel != null)
                {
                    // The literal "GOAL!" is used when the localized streak key resolves to an
                    // empty string.
                    if (!string.IsNullOrEmpty(Localization.Get(GetStreakText(mStreak))))
                    {
                        goalLabel.text = Localization.Get(GetStreakText(mStreak));
                    }
                    else
                    {
                        goalLabel.text = "GOAL!";
                    }
                }
            }

            // Activate goal game object
            if (successObject != null)
                successObject.SetActive(true);

			// Activate streak game object
			if (_StreakObject != null)
			{
				if (_DisplayInARow != null && _DisplayInARow.Count > 0)
				{
					_StreakObject.SetActive(_DisplayInARow.Contains(StageManager.matchStateData.goalStreak));
				}
				else
				{
					_StreakObject.SetActive(StageManager.matchStateData.goalStreak > 1);
				}
			}

            // Play goal tweeners
            if (inScore > 0 && successAnims != null)
            {
                // The tweeners replay on odd local streak counts (1st, 3rd, 5th) or whenever the
                // streak object is showing; otherwise they are left as they are.
                if (mStreak % 2 != 0 || _StreakObject.activeInHierarchy)
                {
                    foreach (UITweener tweener in successAnims)
                    {
                        if (tweener != null)
                        {
                            tweener.ResetToBeginning();
                            tweener.Play();
                        }
                    }
                }
            }

            if (streakCountLabel != null)
            {
                streakCountLabel.text = StageManager.matchStateData.goalStreak.ToString();
            }
        }

        // Activate score particles
        if (inScore > 0 && gameObject != null && gameObject.activeInHierarchy)
        {
            // Started only while the panel is active, because Unity cannot start a coroutine on an
            // inactive object.
            StartCoroutine(ShowScore(inMultiplier, inScore));
        }
	}

    private IEnumerator ShowScore(int inMultiplier, int inScore)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (_Particles != null)
        {
            GameObject inGameObject;
            // The particle object is created once from the prefab and reused on later goals, which
            // only move and re-enable it.
            if (mScoreParticles == null)
            {
                inGameObject = GameObject.Instantiate(_Particles) as GameObject;
                mScoreParticles = inGameObject.GetComponent<ScoreParticles3D>();
            }
            else
                inGameObject = mScoreParticles.gameObject;

            if (inGameObject != null)
            {
                inGameObject.transform.position = ShotFeedbackPanel.pParticlePosition;
                inGameObject.transform.rotation = Quaternion.identity;
                inGameObject.gameObject.SetActive(true);
                if (mScoreParticles != null)
                {
                    // Integer division gives the base score: a score of 300 with multiplier 3
                    // sends 100. The multiplier must be non-zero here.
                    mScoreParticles.SetValues(inScore / inMultiplier, inMultiplier, "Baloon");
                }
            }
        }
    }

	public void HandleOnMiss()
	{
		// A miss breaks the local streak, so the next goal starts again from streak 1.
		mStreak = 0;

		if(missLabel != null)
		{
			missLabel.gameObject.SetActive(true);
			missLabel.text = Localization.Get(GetMissText());
		}

		if(missAnims != null && missAnims.Length > 0)
		{
			foreach(UITweener tweener in missAnims)
			{
				tweener.ResetToBeginning();
				tweener.Play();
			}
		}
	}

	public void HandleOnMissAnimFinished()
	{
		missLabel.gameObject.SetActive(false);
	}

	//Called when ShootAndScore is off for the user
	public void DeInit()
	{
		//Reset missLabel container's alpha and disable all tweeners
		missLabel.alpha = 0.0f;

		if(missAnims != null)
		{
			foreach(UITweener tweener in missAnims)
			{
				tweener.enabled = false;
			}
		}
	}

	/// <summary>
	/// Maps a streak count to a row and picks a random column from 0 to 2.
	/// </summary>
	private string GetStreakText(int goalStreak)
	{
		if (_streakText != null)
		{
			int len = _streakText.GetLength(0);
			// With 10 rows, streak 3 gives row 2 and streak 9 gives row 8; streak 10 or more
			// clamps to 9, and the modulo by 9 then turns that into row 0.
			int index = Mathf.Clamp(goalStreak - 1, 0, len - 1);
			index %= (len - 1);
			int indexRand = Random.Range(0, 3);
			if (index >= len)
				index = 0;
			return _streakText[index, indexRand];
		}

		return string.Empty;
	}

	private string GetMissText()
	{
		if(mMissText != null)
		{
			// Random.Range with int bounds excludes the upper bound, so any of the three miss keys
			// can be chosen.
			int index = Random.Range(0, mMissText.Length);

			return mMissText[index];
		}

		return "miss";
	}
}
