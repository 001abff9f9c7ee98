using System;
using System.Collections.Generic;
using BRADADEX.WebService;
using JsonFx.Json;
using System.Xml.Serialization;
using GameSparks.Core;
using System.Linq;
using GameSparks.Api.Requests;

[System.Serializable]
public class PersistentData
{
    #region REGION: persistent old data
    public string sampleData = "sample";
    public bool ofAge = false;
    public bool pastDue = false;
    #endregion

    #region Save Data above imported from Unity5-Local BUT:
    //------------------------------------------------------
    // IMPORTANT: Do NOT EVER change the variable names in Save-Data!
    private UserTypes _userType;
    public UserTypes userType
    {
        get { return _userType; }
        set { _userType = value; }
    }
    #endregion

    #region Persistent data managed in TelnoraBasketBall
    public string username;
    public string password;
    public bool showDebugOverlays;
    public bool hardGoalies;
    public bool hasFinishedFTUE;
    public int numTimesEnteringTheHomeMenu;
    public string lastClothingAlert;
    public int currentAdInterval = 0;
    public List<String> clothingHistory = new List<string>();
    public List<Articles> _Articles = new List<Articles>();
    /// <summary>
    /// Additional level entry (e.g. LevelAttempts, SuccessAttempts and FailedAttempts)
    /// To add a new entry:
    /// 1) Add your new list here. "_" is needed as Data will also pass into Persistent Data, hence the need of "_" as private/ public 
    /// 1a) Along the code, for all UI must exclude all "_"
    /// 2) Add your new code into Data.cs's public Load() {}
    /// 3) Don't forget to retrive the new entries in Data.cs and initialized the values in StageManager.cs
    /// </summary>
    public List<int> _LevelAttempts = new List<int>();
    public List<int> _LevelSuccessAttempts = new List<int>();
    public List<int> _LevelFailedAttempts = new List<int>();
    public int adInterval = -1;

    // challenge data
    [XmlIgnore, JsonIgnore]
    public int score;	// states hard-coded value, but originally planned the score can be calculated for the kind of challenge
    public int challengerScore;
    public int challengeScore;
    public int challengeCrownsDelta;

    /// <summary>
    /// Used for showing "X NEW ARTICLES UNLOCKED!" label in the LockerScene.
    /// Resets to zero every time the player views the LockerScene.
    /// </summary>
    public int articlesUnlockedSinceLastLockerRoomVisit;
    #endregion

    #region TUTORIAL
    private List<string> mAllCompletedTuts;

    #endregion

    #region TUTORIAL
    public bool IsTutorialComplete(string tutorialName)
    {
        // Loads the completed-tutorial list on first use, so this check can trigger the lookup of
        // the player's saved completion data.
        this.GetAllCompletedTutsIfNotTaken();
        return mAllCompletedTuts.Contains(tutorialName);
    }

    public void MarkTutorialComplete(string tutorialName, bool forceReloadAllCompletedTuts = false)
    {
        this.GetAllCompletedTutsIfNotTaken();
        // The name is added locally even when it matches no tracker set, so it counts as complete
        // only until the list is reloaded.
        this.mAllCompletedTuts.Add(tutorialName);

        // The tracker entries are structs or default-valued, so a missed match yields an entry
        // with an empty set name rather than null, which the check below handles.
        TutorialManager.TutCompletionTracker tempCompTracker = Array.Find(Singleton<TutorialManager>.Instance.pTutCompletionTracker,
                                                                          tutTracker => tutTracker._TutSetName == tutorialName);

        // Only names that match a tracker set are sent to the server, and each save replaces
        // "CompletedTutSet" with this one name.
        if (!string.IsNullOrEmpty(tempCompTracker._TutSetName))
        {
            GSUserData.SavePlayerData(new Dictionary<string, object> { { "CompletedTutSet", tutorialName } }, null, true);
        }

        if (forceReloadAllCompletedTuts)
        {
            // Dropping the list forces a rebuild from the saved set name, which discards any names
            // that were added only locally.
            this.mAllCompletedTuts.Clear();
            this.mAllCompletedTuts = null;
            this.GetAllCompletedTutsIfNotTaken();
        }
    }

    public void reloadAllCompletedTuts()
    {
        if (this.mAllCompletedTuts != null) this.mAllCompletedTuts.Clear();
        this.mAllCompletedTuts = null;
        this.GetAllCompletedTutsIfNotTaken();
    }
    #endregion

    #region Retrieve Level Play Count
    /*
        Usage: make sure you correctly initialize the datebase (Data.cs's Load() function)
               and its properly intialized in your scene (StageManager.cs)
            e.g. Data.Persistent.GetAttempts(StageManager.CurrentMatchStageData.MatchType, StageManager.currentStageMatch)
    */
    public int GetAttempts(int inLevelId)
    {
        // A level index beyond the stored list counts as zero attempts, so lists do not have to be
        // pre-sized for every level.
        if (_LevelAttempts.Count > inLevelId)
        {
            return _LevelAttempts[inLevelId];
        }

        return 0;
    }

    public int GetSuccessAttempts(int inLevelID)
    {
        if (_LevelSuccessAttempts.Count > inLevelID)
        {
            return _LevelSuccessAttempts[inLevelID];
        }

        return 0;
    }

    public int GetFailedAttempts(int inlevelID)
    {
        if (_LevelFailedAttempts.Count > inlevelID)
        {
            return _LevelFailedAttempts[inlevelID];
        }
        return 0;
    }
    #endregion

    #region Scene flow methods
    /// <summary>
    /// Only executes heavy operations in retrieving ALL COMPLETED TUTORIAL (GSAPI trigger) 
    /// if it has not been retrieved since scene transition or DID NOT FIND TUTORIAL AT ALL
    /// </summary>
    private void GetAllCompletedTutsIfNotTaken()
    {
        // The list is built once per instance; after that, later changes to the saved player data
        // are not read until the list is nulled.
        if (this.mAllCompletedTuts == null)
        {
            this.mAllCompletedTuts = new List<string>();
            if (UserData.pPlayer.publicData.ContainsKey("CompletedTutSet"))
            {
                // Only the last completed set name is stored. Its tracker lists every set it
                // implies, and the tutorials of each of those sets are expanded here.
                string lLastCompletedSet = UserData.pPlayer.publicData["CompletedTutSet"] as string;
                string[] lTutCompleted = Array.Find(Singleton<TutorialManager>.Instance.pTutCompletionTracker,
                                                    tutTracker => tutTracker._TutSetName == lLastCompletedSet)._CompletedTutSet;
                for (int i = 0; i < Singleton<TutorialManager>.Instance.pTutCompletionTracker.Length; i++)
                {
                    for (int j = 0; j < lTutCompleted.Length; j++)
                    {
                        if (Singleton<TutorialManager>.Instance.pTutCompletionTracker[i]._TutSetName == lTutCompleted[j])
                        {
                            this.mAllCompletedTuts.AddRange(Singleton<TutorialManager>.Instance.pTutCompletionTracker[i]._CompletedTuts);
                        }
                    }
                }
            }
        }
    }
    #endregion
}
