using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's tutorials (the steps set up in _Tutorials) one at a time and remembers which
/// were finished. A finished tutorial is kept on the device (PlayerPrefs) and in Data.Persistent,
/// which also sends the tutorial sets named in pTutCompletionTracker to the player's saved data.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
    /// <summary>
    /// A set of tutorials saved on the server under one name: the sets it implies
    /// (_CompletedTutSet) and the tutorials it completes (_CompletedTuts).
    /// </summary>
    [Serializable]
    public struct TutCompletionTracker
    {
        public string _TutSetName;
        public string[] _CompletedTutSet;
        public string[] _CompletedTuts;
    }

    /// <summary>
    /// PlayerPrefs key of the finished tutorials' names (a JSON list).
    /// </summary>
    public const string COMPLETED_TUTORIALS_KEY = "CompletedTutorials";

    /// <summary>
    /// Every tutorial counts as finished (a settings switch for testers).
    /// </summary>
    public static bool _TutorialsComplete = false;

    public List<Tutorial> _Tutorials = new List<Tutorial>();
    public TutCompletionTracker[] _TutCompletionTracker = new TutCompletionTracker[0];

    public event Action<Tutorial> OnTutorialStarted;
    public event Action<Tutorial> OnTutorialFinsihed;

    private Tutorial mActiveTutorial;
    private List<string> mCompletedTutorials;
    private Coroutine mTimedFinish;

    void Awake()
    {
        RegisterSingleton(this);
    }

    #region Properties
    public TutCompletionTracker[] pTutCompletionTracker
    {
        get
        {
            if (_TutCompletionTracker == null)
                _TutCompletionTracker = new TutCompletionTracker[0];
            return _TutCompletionTracker;
        }
    }

    public bool IsTutorialActive
    {
        get { return mActiveTutorial != null; }
    }

    /// <summary>
    /// Name of the tutorial being shown; empty when none is.
    /// </summary>
    public string pActiveTutorialName
    {
        get { return mActiveTutorial != null ? mActiveTutorial.name : string.Empty; }
    }

    /// <summary>
    /// The tutorial being shown lets no input through outside its highlighted area.
    /// </summary>
    public bool IsBlockingInput
    {
        get { return mActiveTutorial != null && mActiveTutorial.blocksInput; }
    }

    List<string> pCompletedTutorials
    {
        get
        {
            if (mCompletedTutorials == null)
            {
                mCompletedTutorials = new List<string>();
                string json = PlayerPrefs.GetString(COMPLETED_TUTORIALS_KEY, string.Empty);
                if (!string.IsNullOrEmpty(json))
                {
                    try
                    {
                        string[] names = json.FromJson<string[]>();
                        if (names != null)
                            mCompletedTutorials.AddRange(names);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("TutorialManager : the finished tutorials could not be read : " + e.Message);
                    }
                }
            }
            return mCompletedTutorials;
        }
    }
    #endregion

    #region Completion
    public bool IsTutorialComplete(string inName)
    {
        if (_TutorialsComplete)
            return true;

        if (string.IsNullOrEmpty(inName))
            return false;

        if (pCompletedTutorials.Contains(inName))
            return true;

        return CanUsePersistentData() && Data.Persistent.IsTutorialComplete(inName);
    }

    void MarkTutorialComplete(string inName)
    {
        if (string.IsNullOrEmpty(inName))
            return;

        if (!pCompletedTutorials.Contains(inName))
        {
            pCompletedTutorials.Add(inName);
            PlayerPrefs.SetString(COMPLETED_TUTORIALS_KEY, pCompletedTutorials.ToArray().ToJson());
            PlayerPrefs.Save();
        }

        if (CanUsePersistentData())
        {
            Data.Persistent.MarkTutorialComplete(inName, false);
        }
    }

    /// <summary>
    /// Data.Persistent reads the player's saved tutorial set, which exists once the player data
    /// has been received.
    /// </summary>
    static bool CanUsePersistentData()
    {
        return UserData.pPlayer != null && UserData.pPlayer.publicData != null;
    }
    #endregion

    #region Start and finish
    public Tutorial GetTutorial(string inName)
    {
        if (_Tutorials == null || string.IsNullOrEmpty(inName))
            return null;

        return _Tutorials.Find(p => p != null && p.name == inName);
    }

    /// <summary>
    /// Shows the tutorial inName. A tutorial that is not repeatable plays only once (not again
    /// this session, nor once finished) unless inForce. A collider, instructions or an overlay
    /// given replace the tutorial's own. The tutorial shown before is closed without counting as
    /// finished.
    /// </summary>
    public void StartTutorial(string inName, bool inForce = false, BoxCollider collider = null, string inInstructions = "", GameObject inOverlay = null)
    {
        Tutorial tutorial = GetTutorial(inName);
        if (tutorial == null)
        {
            Debug.LogWarning("TutorialManager::StartTutorial : no tutorial named " + inName);
            return;
        }

        if (!inForce && !tutorial.isRepeatable && (tutorial.pPlayed || IsTutorialComplete(inName)))
            return;

        if (mActiveTutorial != null)
        {
            CloseActiveTutorial();
        }

        if (collider != null)
            tutorial.target = collider;
        if (!string.IsNullOrEmpty(inInstructions))
            tutorial.Instructions = inInstructions;
        if (inOverlay != null)
            tutorial.overlay = inOverlay;

        tutorial.pPlayed = true;
        mActiveTutorial = tutorial;
        SetOverlaysActive(tutorial, true);

        if (OnTutorialStarted != null)
            OnTutorialStarted(tutorial);

        // A step with a time continues by itself once the time is up.
        if (tutorial.time > 0f && mActiveTutorial == tutorial && isActiveAndEnabled)
        {
            mTimedFinish = StartCoroutine(FinishAfter(tutorial, tutorial.time));
        }
    }

    /// <summary>
    /// Finishes the tutorial being shown.
    /// </summary>
    public void FinishTutorial()
    {
        if (mActiveTutorial != null)
        {
            FinishActiveTutorial();
        }
    }

    /// <summary>
    /// Finishes the tutorial inName if it is the one shown; with inForce it counts as finished
    /// even when it is not shown.
    /// </summary>
    public void FinishTutorial(string inName, bool inForce = false)
    {
        if (mActiveTutorial != null && mActiveTutorial.name == inName)
        {
            FinishActiveTutorial();
        }
        else if (inForce)
        {
            Tutorial tutorial = GetTutorial(inName);
            if (tutorial != null)
                tutorial.pPlayed = true;
            MarkTutorialComplete(inName);
        }
    }

    /// <summary>
    /// Finishes the tutorial being shown on the next frame, so the input that ends it is handled
    /// first.
    /// </summary>
    public void DelayedFinishActiveTutorial()
    {
        if (mActiveTutorial == null)
            return;

        if (isActiveAndEnabled)
            StartCoroutine(FinishNextFrame(mActiveTutorial));
        else
            FinishActiveTutorial();
    }

    IEnumerator FinishNextFrame(Tutorial inTutorial)
    {
        yield return null;
        if (mActiveTutorial == inTutorial)
            FinishActiveTutorial();
    }

    IEnumerator FinishAfter(Tutorial inTutorial, float inSeconds)
    {
        yield return new WaitForSeconds(inSeconds);
        mTimedFinish = null;
        if (mActiveTutorial == inTutorial)
            FinishActiveTutorial();
    }

    /// <summary>
    /// Closes the tutorial shown, records it as finished, tells the listeners and goes on to the
    /// tutorial it leads to.
    /// </summary>
    void FinishActiveTutorial()
    {
        Tutorial tutorial = mActiveTutorial;
        CloseActiveTutorial();
        MarkTutorialComplete(tutorial.name);

        if (OnTutorialFinsihed != null)
            OnTutorialFinsihed(tutorial);

        if (!string.IsNullOrEmpty(tutorial.nextTutorialName) && mActiveTutorial == null)
            StartTutorial(tutorial.nextTutorialName);
    }

    void CloseActiveTutorial()
    {
        if (mTimedFinish != null)
        {
            StopCoroutine(mTimedFinish);
            mTimedFinish = null;
        }
        SetOverlaysActive(mActiveTutorial, false);
        mActiveTutorial = null;
    }

    static void SetOverlaysActive(Tutorial inTutorial, bool inActive)
    {
        if (inTutorial == null)
            return;
        if (inTutorial.overlay != null)
            inTutorial.overlay.SetActive(inActive);
        if (inTutorial.overlay2 != null)
            inTutorial.overlay2.SetActive(inActive);
    }
    #endregion
}
