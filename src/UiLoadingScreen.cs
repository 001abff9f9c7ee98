/*
 * Shows a loading screen whose progress bar advances on a timer until callers report real progress
 * through SetProgress. Awake rotates a saved index so each run shows the next loading picture,
 * from the iPhone X set or the normal set. Full progress fires _OnLoadingComplete once. A
 * main-menu scene load, or an active tutorial with no completion callback, plays FadeIn, and
 * OnAnimComplete then destroys the screen.
 */
using System;
using SelneRa;
using UnityEngine;

public class UiLoadingScreen : BaseBehaviour 
{
    public float _AutoProgressTime = 0.5f;
    [Range(0, 1)] public float _MaxAutoProgress = 0.9f;
    [Range(0,1)] public float _AutoProgressStep = 0.01f;
    public UIProgressBar _ProgressBar;
    public Anim3D _Anim3D;
    public Action _OnLoadingComplete;
    public Action _OnLoadingScreenDestroyed;
    public UILabel _LoadingValue;
    public GameObject[] _LoadingOption;
    public GameObject[] _LoadingOptionIphoneX;
    public GameObject _IphoneXLoadingParent;
    public GameObject _NormalLoadingParent;
    /// <summary>
    /// Static, so the saved index advances once per process however many loading screens are
    /// created.
    /// </summary>
    public static bool mIsValueIncreased = false;

    private float mProgress;
    private float mElapsedTime;
    private bool mIsFadeAnimationCalled = false;

    private void SetLoadingOption(bool isIphoneX)
    {
        _NormalLoadingParent.SetActive(!isIphoneX);
        _IphoneXLoadingParent.SetActive(isIphoneX);
    }

    private void Awake()
    {
        int value = PlayerPrefs.GetInt("currentLoadingScreen");
        if (!mIsValueIncreased)
        {
            mIsValueIncreased = true;
            value++;
            // Wraps past the last option: with three options, a stored 2 becomes 3 and resets to
            // 0.
            if (value > _LoadingOption.Length - 1)
            {
                value = 0;
            }

            PlayerPrefs.SetInt("currentLoadingScreen", value);
            PlayerPrefs.Save();
        }

        GameObject[] loadingOption;
        if (MobileUtilities.IsIPhoneX()) {
            loadingOption = _LoadingOptionIphoneX;
        } else {
            loadingOption = _LoadingOption;
        }

        SetLoadingOption(MobileUtilities.IsIPhoneX());
        // The index is bounded by _LoadingOption's length but applied to whichever set was chosen;
        // only the matching entry stays active.
        for (int i = 0; i < loadingOption.Length; i++)
        {
            if (i == value)
            {
                loadingOption[i].SetActive(true);
                continue;
            }

            loadingOption[i].SetActive(false);
        }
    }

    void Start()
    {
        UiMainMenu.AddListener(OnMainSceneLoaded);
    }

    /// <summary>
    /// This is called to destroy the load element
    /// </summary>
    public void Destroy()
    {
        // Raises the cap to 1 and speeds the ticks: with the defaults the delay drops from 0.5 to
        // 0.1 seconds and the step grows from 0.01 to 0.35.
        _MaxAutoProgress = 1f;
        _AutoProgressTime /= 5;
        _AutoProgressStep *= 35;
    }

    void OnDestroy()
    {
        if(_OnLoadingScreenDestroyed != null)
        {
            _OnLoadingScreenDestroyed();
        }

        UiMainMenu.RemoveListener(OnMainSceneLoaded);
    }

    // Update is called once per frame
    void Update ()
    {
		mElapsedTime += Time.deltaTime;
        // Only SetProgress resets mElapsedTime, so a step happens at most once per
        // _AutoProgressTime, and the last step may overshoot the cap.
        if (mElapsedTime >= _AutoProgressTime && mProgress < _MaxAutoProgress)
        {
            mProgress += _AutoProgressStep;
            SetProgress(mProgress);
        }

        if(mProgress >= 1f && Singleton<TutorialManager>.Instance.IsTutorialActive && _OnLoadingComplete == null && mIsFadeAnimationCalled == false) {

            mIsFadeAnimationCalled = true;
            OnMainSceneLoaded();
        }
	}

    /// <summary>
    /// This is sets the progress bar with progress specified
    /// </summary>
	public void SetProgress(float inProgress)
    {
        if(_LoadingValue != null)
        {
            _LoadingValue.text = Mathf.RoundToInt(Mathf.Clamp01(inProgress) * 100).ToString() + "%";
        }

        if(_ProgressBar != null)
        {
            _ProgressBar.value = Mathf.Clamp01(inProgress);
        }
        // Lower values still redraw the label and bar above, but they neither lower mProgress nor
        // reset the timer.
        if (mProgress <= inProgress)
        {
            mProgress = inProgress;
            mElapsedTime = 0f;

            if(_ProgressBar != null)
            {
                _ProgressBar.value = inProgress;
            }

            if (mProgress >= 1f && _OnLoadingComplete != null)
            {
                _OnLoadingComplete();
                // Cleared after invoking so it fires only once.
                _OnLoadingComplete = null;
            }
        }
    }

    void OnMainSceneLoaded()
    {
        if (_Anim3D != null)
        {
            _Anim3D.Play("FadeIn");
        }
    }

    public void PauseAutoUpdate(bool isPaused)
    {
        this.enabled = !isPaused;
    }

    public void OnAnimComplete(Anim3D anim)
    {
        Destroy(transform.root.gameObject);
    }
}
