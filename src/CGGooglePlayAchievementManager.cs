/*
 * Tracks staged Google Play achievements. Init loads the achievement table from resources and
 * reveals the first step of each category. IncrementAchievement adds progress to the category's
 * current step. Progress for each category is kept in PlayerPrefs as "stepId;total", under a key
 * derived from the category name, and the total becomes -1 once the last step is done. Completed
 * steps are reported at 100 percent, and other increments are passed to the platform as steps
 * through CGSocialPlayServices.
 */
using UnityEngine;
using System.Linq;
using System;

public class CGGooglePlayAchievementManager
{
    private static CGGooglePlayAchievementManager mInstance;
    public static CGGooglePlayAchievementManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new CGGooglePlayAchievementManager();
            }
            return mInstance;
        }
    }

    private CGGooglePlayAchievementsData mAchievementsData;

    public static void Init()
    {
        // If the asset does not load, the data stays null and IncrementAchievement returns without
        // doing anything.
        Instance.mAchievementsData = SelneRa.ResourceManager.LoadFromResources<CGGooglePlayAchievementsData>("CGGooglePlayAchievements");

        if (Instance.mAchievementsData != null)
        {
            // Only the first step of each category is revealed; later steps are left as they are.
            for (int i = 0; i < Instance.mAchievementsData._Achievements.Count; i++)
            {
                if (Instance.mAchievementsData._Achievements[i]._Steps.Count > 0)
                {
                    CGSocialPlayServices.RevealAchievement(Instance.mAchievementsData._Achievements[i]._Steps[0]._AchievementId);
                }
            }
        }
    }

    public void IncrementAchievement(int indexInData, int increment)
    {
        if (Instance.mAchievementsData == null)
        {
            return;
        }

        // indexInData is a position in _Achievements, and indexes past the end are ignored.
        if (indexInData >= Instance.mAchievementsData._Achievements.Count)
        {
            return;
        }

        CGGooglePlayAchievementsData.CGGooglePlayAchievements achievements = Instance.mAchievementsData._Achievements[indexInData];
        if(achievements == null)
        {
            return;
        }

        //check progressing achievement for this step
        string encryptedId = Utilities.EncryptAndEncode(achievements._Category);
        // When nothing is saved yet, progress starts at the first step with a total of 0.
        string achieveProgressing = PlayerPrefs.GetString(encryptedId, achievements._Steps[0]._AchievementId + ";0");
        string[] achAndValue = achieveProgressing.Split(';');
        int progress = 0;
        int.TryParse(achAndValue[1], out progress);
        // A stored total of -1 marks every step as complete, so later increments are dropped.
        if (progress >= 0)
        {
            // Example with steps A (unlock 10) and B (unlock 25): a stored "A;4" plus 7 gives a
            // sum of 11. That completes A and stores "B;11", so the running total carries into the
            // next step.
            int sum = progress + increment;
            CGGooglePlayAchievementsData.CGGooglePlayAchievementsInfo achProgressingInfo = achievements._Steps.Find(ach => ach._AchievementId == achAndValue[0]);
            if (achProgressingInfo != null)
            {
                if (sum >= achProgressingInfo._UnlockValue)
                {
                    //complete achievement & update stage
                    CGSocialPlayServices.ReportAchievementProgress(achProgressingInfo._AchievementId, 100.0f);
                    int indexOfAchieve = achievements._Steps.FindIndex(ach => ach == achProgressingInfo);

                    // On the last step, the saved step ID stays the same and the total is set to
                    // -1.
                    if (indexOfAchieve == (achievements._Steps.Count - 1))
                    {
                        PlayerPrefs.SetString(encryptedId, achProgressingInfo._AchievementId + ";-1");
                    }
                    else
                    {
                        PlayerPrefs.SetString(encryptedId, achievements._Steps[indexOfAchieve + 1]._AchievementId + ";" + sum.ToString());
                    }
                }
                else
                {
                    CGSocialPlayServices.ReportAchievementProgressSteps(achProgressingInfo._AchievementId, increment);
                    PlayerPrefs.SetString(encryptedId, achProgressingInfo._AchievementId + ";" + sum.ToString());
                }
            }
        }
    }
}
