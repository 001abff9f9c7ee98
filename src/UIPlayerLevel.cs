/*
 * Shows the player's level number and a fill bar for XP progress between the current level's
 * threshold and the next level's, both read from the catalog's levelData. The shown fill value is
 * cached in the static mCurrentProgress, shared by all instances, so a newly enabled bar animates
 * from the last value any instance showed. An instance's first UpdateProgress call snaps the bar,
 * and later calls animate it. A drop from a higher to a lower value animates up to full, and
 * resetting to 0 is left to callers such as the level-up subclass.
 */
using System.Collections;
using UnityEngine;
using SelneRa;
using BRADADEX.WebService;

public class UIPlayerLevel : MonoBehaviour
{
	[SerializeField]
	private UILabel		mLevel;
	[SerializeField]
	private UISprite	mLevelProgress;
	[SerializeField]
	private UISprite	mGlowFill;
	[SerializeField]
	private float		mProgressFillDuration = 1.5f;
	[SerializeField]
	private bool		mUpdateOnEnable = true;

	private bool		mProgressUpdated = false;
	/// <summary>
	/// Null until the first UpdateFillAmount. While null, the bar's own fill amount is the starting
	/// point.
	/// </summary>
	private static float? mCurrentProgress;

	protected virtual void Start()
	{
		UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;
	}

	public void UpdateProgress()
	{
		UpdateProgress( mProgressUpdated );
	}
		
	public void UpdateProgress(bool animateFill)
	{
		if(mLevelProgress != null)
		{
			int	currentLevel = UserData.pPlayer.level;
			int	nextLevel	= currentLevel + 1;

			// With no catalog data for the next level, the bar is set to 0.
			if(GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.levelData != null && GSConfiguration.mCatalog.levelData.ContainsKey(nextLevel))
			{
				float		levelMaxXp		= GSConfiguration.mCatalog.levelData[nextLevel].xpRequired;
				float		levelMinXp		= 0;
				if(GSConfiguration.mCatalog.levelData.ContainsKey(currentLevel))
				{
					levelMinXp			= GSConfiguration.mCatalog.levelData[currentLevel].xpRequired;
				}
				
				
				if(levelMaxXp > levelMinXp)
				{
					float	currentProgress	= (mCurrentProgress.HasValue ? mCurrentProgress.Value : mLevelProgress.fillAmount);
					
					float	currentXp		= UserData.pPlayer.xp;
					
					// Example: thresholds 100 and 300 with 200 XP give (200-100)/(300-100) = 0.5.
					float	progressTo		= Mathf.Abs(currentXp - levelMinXp) / (levelMaxXp - levelMinXp);
					
					if(currentProgress != progressTo)
					{
						if(animateFill)
						{
							StartCoroutine(AnimateProgressFill(currentProgress, progressTo));
						}
						else
						{
							UpdateFillAmount(progressTo, true);
						}
					}
					else
					{
						// The target matches the shared cache, but this bar shows something else,
						// so it is snapped to the target.
						if (mCurrentProgress.HasValue && mLevelProgress.fillAmount != mCurrentProgress.Value)
						{
							UpdateFillAmount(progressTo, true);
						}
						else
						{
							RefreshLevel();
						}
					}
				}
				else
				{
					UpdateFillAmount(0, true);
				}
			}
			else
			{
				UpdateFillAmount(0, true);
			}
		}

		if(!mProgressUpdated)
		{
			mProgressUpdated = true;
		}
	}

	public void SetCurrentLevel(int level)
	{
		if(mLevel != null)
		{
			mLevel.text = level.ToString();
		}
	}

	public void SetProgressStatus(bool active)
	{
		if(mLevelProgress != null)
		{
			mLevelProgress.gameObject.SetActive(active);
		}
	}

	protected void RefreshLevel()
	{
		if(mLevel != null)
		{
			mLevel.text = UserData.pPlayer.level.ToString();
		}
	}

	protected void UpdateFillAmount(float value, bool refreshLevel)
	{
		if(mCurrentProgress != value || !mCurrentProgress.HasValue)
		{
			mCurrentProgress = value;
		}
		
		if(mLevelProgress != null)
		{
			mLevelProgress.fillAmount = value;
		}

		if (mGlowFill != null)
		{
			mGlowFill.fillAmount = value;
		}
		
		if(refreshLevel)
		{
			RefreshLevel();
		}
	}

	void OnEnable()
	{
		if(mUpdateOnEnable)
		{
			UpdateProgress( mProgressUpdated );
		}
	}

	private void OnFacebookLinkedWithGamesparks()
	{
		UpdateProgress(false);
		RefreshLevel();
	}

	IEnumerator AnimateProgressFill(float from, float to)
	{
		// Starts one frame in, so the first step is already past the from value.
		float		elaspedTime = Time.deltaTime;

		while(elaspedTime < mProgressFillDuration)
		{
			float		percentElapsed = elaspedTime / mProgressFillDuration;

			// A from value above the target means the level wrapped, so the bar fills up to 1
			// instead of shrinking.
			if(from > to)
			{
				// Passes false, so the level label is not touched while the bar animates.
				UpdateFillAmount( Mathf.Lerp(from, 1, percentElapsed), false);
			}
			else
			{
				UpdateFillAmount( Mathf.Lerp(from, to, percentElapsed), false);
			}
			
			elaspedTime += Time.deltaTime;
			yield return null;
		}
		
		if(from > to)
		{
			UpdateFillAmount(1, false);
		}
		else
		{
			UpdateFillAmount(to, false);
		}
	}
}
