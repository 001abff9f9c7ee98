/*
 * Serves as the base for NGUI panels that show and hide with optional UiAnim animations and fire
 * events along the way. Show and Hide activate or deactivate the panel. They either finish at once
 * or start In/Out animations, and OnAnimDone counts the completions until they reach the totals
 * found by CacheAnims; a total of -1 means there is nothing to wait for. Static state shared by
 * all panels tracks the shown panels in show order, the most recent one, and a count of exclusive
 * panels. Init runs its setup once per panel and then calls Show(false) or Hide(false) so the
 * object matches isShown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SelneRa.UI.Animations;
using UiAnimBase = AnimBase;

[RequireComponent(typeof(UIPanel))]
[RequireComponent(typeof(GuiPanelControl))]
public abstract class GuiPanel : CGUI
{
    /// <summary>
    /// Raised by each Show of a panel with _CanSetToExclusive and lowered, never below zero, by its
    /// Hide.
    /// </summary>
    public static int _ExclusiveCount = 0;
    /// <summary>
    /// Panels in the order they were last shown. Show removes an existing entry before appending,
    /// so a panel appears at most once and the newest sits at the end.
    /// </summary>
    public static List<GuiPanel> activePanels = new List<GuiPanel>();

    [System.Serializable]
    public enum BannerAffiliation
    {
        None,
        CanShow,
        DontShow,
        DoNothing
    }

    [HideInInspector]
    public enum State
    {
        Idle,
        AnimateIn,
        AnimateOut
    }

    public bool mute = false;
    public float _Volume = 1.0f;
    public bool _AllowiPhoneXScaling = true;
    public string _InSFX;
    public string _OutSFX;

    public bool isInteractive = true;

    public bool isShown = false;

    public int outTweenGroup = 2;
    public bool _DestroyOnHide = false;

    public bool _CanSetToExclusive = false;

    public bool _UseAnimatorOut;

    public Vector3 showPosition = new Vector3();

    public Animator _Animator;

    public BannerAffiliation bannerAffiliation = BannerAffiliation.None;

    public string _InAnimName = "In";
    public string _OutAnimName = "Out";

    public event Action OnTweenOutComplete;
    public event Action OnShow;
    public event Action OnHide;
    public event Action<GuiPanel> OnDidShow;
    public event Action<GuiPanel> OnDidHide;
    public static event Action<GuiPanel> OnAnyPanelShow;

    public State currentState = State.Idle;
    [HideInInspector]
    public UIPanel uipanel;
    /// <summary>
    /// Set by every Show. HideLastPanel moves it to the new end of activePanels, or to null when
    /// the list is empty.
    /// </summary>
    public static GuiPanel lastPanel;

    private List<UiAnim> mAnims = new List<UiAnim>();

    /// <summary>
    /// Copy of isInteractive taken in Update. UpdateColliders reads this copy, so collider state
    /// follows the value as of the last frame.
    /// </summary>
    private bool _isInteractive;
    private int mAnimInCompleteCount = 0;
    private int mAnimOutCompleteCount = 0;
    /// <summary>
    /// Number of In- or Out-category entries across all child UiAnim components, or -1 when there
    /// are none.
    /// </summary>
    private int mTotalAnimInCount = 0;
    private int mTotalAnimOutCount = 0;

    private Transform _transform;
    private bool inited = false;

	#region Unity methods

	protected override void Awake()
	{
		base.Awake();
		Init();
    }

	public override void Update()
	{
		base.Update();

		if (_isInteractive != isInteractive)
		{
			_isInteractive = isInteractive;
		}
	}

	#endregion

    public void UpdateColliders()
    {
        Collider[] colliders = GetComponentsInChildren<Collider>();

        foreach (var collider in colliders)
        {
            collider.enabled = _isInteractive;
        }
    }
	// Show or Hide virtual methods, implement if same behavior for multiple panel types

	// shows the panel by firing off the panel In animation. If no animation is present, Show just sets panel active
	public virtual void Show(bool animate = true)
	{
		// Init runs on every call, which also re-scans child UiAnim components through CacheAnims.
		Init ();

		if (!mute)	SelneRa.AudioController.PlaySFX(_InSFX);

		// Outside play mode the panel is just placed at showPosition and activated. No events,
		// animation or bookkeeping run.
		if (!Application.isPlaying)
		{
			_transform.localPosition = showPosition;
			gameObject.SetActive(true);
			return;
		}
		else if (currentState == State.AnimateIn)
		{
			return;
		}

        gameObject.SetActive(true);

        if (_CanSetToExclusive)
        {
            _ExclusiveCount++;
            SetExclusive(this);
        }

		if (animate && mTotalAnimInCount > 0)
		{
			AnimateIn();
		}
		else
		{
            // Makes the counts equal so DoShow sees the show as finished. With a total of -1 both
            // become -1.
            mAnimInCompleteCount = mTotalAnimInCount;
            DoShow();
        }



        lastPanel = this;
        if (activePanels.Contains(this))
            activePanels.Remove(this);
        activePanels.Add(lastPanel);

        OnShown();
        if (OnShow != null) OnShow();

        if (OnAnyPanelShow != null) OnAnyPanelShow(this);
	}

    public virtual void HideAndAnimate()
    {
        Hide(true);
    }

	// Hides the panel by firing off the panel Out animation. If no animation is present, Hide just sets panel inactive
	public virtual void Hide(bool animate = true)
	{
		Init();

		if (!mute && isShown && animate)	SelneRa.AudioController.PlaySFX(_OutSFX);

		// The Animator path is used only while the object is active. WaitAndHide then calls
		// Hide(false) after the Out state's length, and all the other hide steps wait until then.
		// On an inactive object it falls through to the immediate steps below.
		if(animate && _UseAnimatorOut && _Animator != null)
		{
			_Animator.SetTrigger(_OutAnimName);
        
			if (gameObject.activeInHierarchy == true)
			{
				StartCoroutine(WaitAndHide());
				return;
			}
		}

		isInteractive = false;

		if (_CanSetToExclusive)
		{
			if (_ExclusiveCount > 0)
				_ExclusiveCount--;
			
			RemoveExclusive(this);
		}

		if (!Application.isPlaying)
		{
			gameObject.SetActive(false);
			return;
		}

		if (animate && mTotalAnimOutCount > 0)
		{
			AnimateOut();
		}
		else
		{
            // Without animation OnHide fires once further down.
            if (OnTweenOutComplete != null) OnTweenOutComplete();

            currentState = State.Idle;
			gameObject.SetActive(false);

            if (OnDidHide != null) OnDidHide(this);

            // Checked before isShown is cleared at the end of this method, so only a panel that
            // was shown is destroyed.
            if (isShown && _DestroyOnHide)
            {
                Destroy(gameObject);
            }
        }

		activePanels.Remove(this);

		OnHidden();

		if (_BackButton != null)
			RemoveExclusive(this);
		
		if (OnHide != null) OnHide();
		
		isShown = false;
	}

	#region Animation and tweening

	/// <summary>
	/// Animates the panel in using the UiAnim components found on the panel.
	/// </summary>
	protected void AnimateIn()
	{
        currentState = State.AnimateIn;

        // The listener is added only if none named OnAnimDone is present, so repeated shows do not
        // count each completion twice.
        foreach (var anim in mAnims)
        {
            if (!anim._OnAnimationDone.HasEventName("OnAnimDone"))
            {
                anim._OnAnimationDone.AddListener(OnAnimDone);
            }
        }

		mAnimInCompleteCount = 0;
        
        for (int i = 0; i < mAnims.Count; i++)
        {
            // On an iPhone X, any UiAnim that has an entry named XIn switches _InAnimName for this
            // panel. The change is kept for later shows.
            if (MobileUtilities.IsIPhoneX())
            {
                var Xanim = mAnims[i]._Anims.Find((animName => animName._Name == "XIn"));

                if (Xanim != null)
                    _InAnimName = "XIn";
            }
        }

        for (int i = 0; i < mAnims.Count; i++)
        {
            mAnims[i].SilentPlay(_InAnimName);
        }

    }

	// edit purposes only, shows this panel and hides all other panels without animations. useful for inspector changes as well as animation prototyping
	public void EditorSolo()
	{
		EditorHideAll();
		Show(false);
	}

	// hides all available panels, useful for editor prototyping
	public void EditorHideAll()
	{
		GuiPanel[] lPanels = FindObjectsOfType(typeof(GuiPanel)) as GuiPanel[];
		for (int i = 0; i < lPanels.Length; i++)
		{
			lPanels[i].Init();
			lPanels[i].Hide(false);
		}
	}

	// special fade function that can be called from other classes, uses nGUI panel alpha which hides/shows all children
	public void Fade(float startAlpha, float endAlpha, float duration, float delay, Action completeCallback = null)
	{
		// Stops every coroutine on this panel, including a pending WaitAndHide from the Animator
		// hide path.
		StopAllCoroutines();
		StartCoroutine(DoFade(startAlpha, endAlpha, duration, delay, completeCallback));
	}

	public void Fade(float endAlpha, float duration, float delay, Action completeCallback = null)
	{
		StopAllCoroutines();
		StartCoroutine(DoFade(uipanel.alpha, endAlpha, duration, delay, completeCallback));
	}
	
	IEnumerator DoFade(float startAlpha, float endAlpha, float duration, float delay, Action completeCallback)
	{

		// reset to start alpha and wait for any delay time to complete
		if (delay > 0)
		{
			// The start alpha is applied before waiting only when there is a delay. With no delay
			// the first Lerp step sets it.
			uipanel.alpha = startAlpha;

			yield return new WaitForSeconds(delay);
		}

		// do a real time based lerp over the duration amount of time and set the alpha based on this value
		float startTime = Time.realtimeSinceStartup;
		while (true)
		{
			// Uses real time, so time scaling has no effect. With duration 0.5 and 0.25 s elapsed,
			// percentage is 0.5 and alpha is halfway; Mathf.Lerp clamps values past 1 to endAlpha.
			float percentage = (Time.realtimeSinceStartup - startTime) / duration;

			uipanel.alpha = Mathf.Lerp(startAlpha, endAlpha, percentage);

			if (percentage >= 1.0f)
			{
				// can optionally send 0,0 which will call the callback right away
				if (startAlpha != endAlpha && completeCallback != null)
				{
					completeCallback();
				}
				break;
			}

			yield return null;
		}
	}

	private IEnumerator WaitAndHide()
	{
		yield return new WaitForEndOfFrame();
        
        // Read after the end of the frame so the Animator has had a chance to enter the state set
        // by the Out trigger.
        float waitTime = _Animator.GetCurrentAnimatorStateInfo(0).length;

        yield return new WaitForSeconds(waitTime);

		Hide(false);
	}

	#endregion

	[ContextMenu("Play In Anim")]
	public void PlayInAnim()
	{
		Show(true);
	}

	[ContextMenu("Play Out Anim")]
	public void PlayOutAnim()
	{
		Hide(true);
	}

	#region Init and Destroy

	public virtual void Init()
	{
        CacheAnims();
        
		// inited is set before Show(false) or Hide(false) runs, so their own Init call returns
		// here instead of recursing.
		if (inited) return;
		inited = true;

        currentState = State.Idle;
		// Activated first so the object is active when Show or Hide applies the real state.
		gameObject.SetActive(true);
		_transform = transform;
		uipanel = GetComponent<UIPanel>();

		// make sure we are in the correct active state for this panel, calling show or hide to set the active status
		if (isShown)	Show(false);
		else			Hide(false);
	}
		
	public static void HideAll(bool animate)
	{
		List<GuiPanel> panels = new List<GuiPanel>();
		// Iterates over a copy because Hide removes each panel from activePanels during the loop.
		panels.AddRange(activePanels);

		foreach (GuiPanel panel in panels)
		{
			panel.Hide(animate);
		}

		activePanels.Clear();
	}
    
    public virtual void CacheAnims()
    {
        mAnims.Clear();
        mTotalAnimInCount = 0;
        mTotalAnimOutCount = 0;

        UiAnim[] lAnims = GetComponentsInChildren<UiAnim>();
        if (lAnims != null)
        {
            mAnims.AddRange(lAnims);     
        }

        foreach (UiAnim anim in mAnims)
        {
            mTotalAnimInCount += anim._Anims.FindAll(e => e._Category == UiAnimBase.Category.In).Count;
            mTotalAnimOutCount += anim._Anims.FindAll(e => e._Category == UiAnimBase.Category.Out).Count;
        }

        // The -1 marker makes Show and Hide take their immediate path and lets DoShow and DoHide
        // treat the work as finished.
        if (mTotalAnimInCount == 0)
            mTotalAnimInCount = -1;     //complete instantly we have no tweens to play.

        if (mTotalAnimOutCount == 0)
            mTotalAnimOutCount = -1;

    }

    public static void HideLastPanel(bool animate)
    {
        // Needs lastPanel to be set. After the hide, the newest remaining panel in activePanels
        // becomes lastPanel.
        lastPanel.Hide(animate);
        activePanels.Remove(lastPanel);
        lastPanel = activePanels.Count > 0 ? activePanels[activePanels.Count - 1] : null;
    }

    public static void DeactivateAllPanels()
    {
        foreach (var go in activePanels)
        {
            // Only changes the flag. Colliders follow after the next Update copies it and
            // UpdateColliders runs.
            go.isInteractive = false;
        }
    }

    public static void ActivateAllPanles()
    {
        foreach (var go in activePanels)
        {
            go.isInteractive = true;
        }
    }

    #endregion

    void DoShow()
    {
        // Finished when there are no In animations or when every counted In animation has reported
        // completion.
        bool isDoneAnimatingIn = mTotalAnimInCount == -1 || mTotalAnimInCount == mAnimInCompleteCount;
        if (isDoneAnimatingIn)
        {
            isInteractive = true;

            currentState = State.Idle;

            if (OnDidShow != null) OnDidShow(this);
        }
    }

    void DoHide()
    {
        bool isDoneAnimatingOut = mTotalAnimOutCount == -1 || mTotalAnimOutCount == mAnimOutCompleteCount;
        if (isDoneAnimatingOut)
        {
            currentState = State.Idle;

            if (activePanels.Contains(this))
                activePanels.Remove(this);


            gameObject.SetActive(false);

            if (OnDidHide != null) OnDidHide(this);
        }

        // Outside the completion test, so a panel with _DestroyOnHide is destroyed on every call.
        if (_DestroyOnHide)
            Destroy(gameObject);
    }

    protected virtual void OnAnimDone(UiAnim anim3D, string animName)
    {
        // Names are compared ignoring case. A completion whose name matches neither the In nor the
        // Out name is ignored.
        if (animName.Equals(_InAnimName, StringComparison.OrdinalIgnoreCase))
        {
            mAnimInCompleteCount++;

            if (mAnimInCompleteCount == mTotalAnimInCount)
            {
                DoShow();
                OnAnimInComplete();
                isInteractive = true;
            }
        }
        else if (animName.Equals(_OutAnimName, StringComparison.OrdinalIgnoreCase))
        {
            mAnimOutCompleteCount++;

            if (mAnimOutCompleteCount == mTotalAnimOutCount)
            {
                DoHide();
                OnAnimOutComplete();
                if (OnTweenOutComplete != null)        OnTweenOutComplete();
            }
        }
    }	
	
	protected virtual void OnShown()
	{
        isShown = true;
        
        // Scale is captured before reparenting and put back afterwards. SetParent keeps the world
        // transform, which can otherwise change the local scale under the scaler.
        var lScale = transform.localScale;

        if (GuiManager.Instance._iPhoneXScaler != null && _AllowiPhoneXScaling && MobileUtilities.IsIPhoneX())
        {
            transform.SetParent(GuiManager.Instance._iPhoneXScaler);
            transform.localScale = lScale;
        }

        
    }

	// Hidden method, allows you to execute some panel related functionality after panel is hidden
	protected virtual void OnHidden()
	{

	}

    protected virtual void OnDestroy()
    {
        for (int i = 0; i < mAnims.Count; i++)
        {
            mAnims [i]._OnAnimationDone.RemoveListener (OnAnimDone);
        }
    }

    protected void AnimateOut()
    {
        currentState = State.AnimateOut;

        foreach (var anim in mAnims)
        {
            if (!anim._OnAnimationDone.HasEventName("OnAnimDone"))
            {
                anim._OnAnimationDone.AddListener(OnAnimDone);
            }
        }

        mAnimOutCompleteCount = 0;

        for (int i = 0; i < mAnims.Count; i++)
        {
            if (MobileUtilities.IsIPhoneX())
            {
                var Xanim = mAnims[i]._Anims.Find((animName => animName._Name == "XOut"));

                if (Xanim != null)
                    _OutAnimName = "XOut";
            }

            // UiAnims on inactive objects are counted as done without playing, so the total can
            // still be reached.
            if (mAnims[i].gameObject.activeInHierarchy == true)
                mAnims[i].SilentPlay(_OutAnimName);
            else
                mAnimOutCompleteCount++;
        }
    }

    protected virtual void OnAnimInComplete() { }
	protected virtual void OnAnimOutComplete() { }
	   
	public override void SetVisibility(bool inVisibility)
	{
        base.SetVisibility(inVisibility);
    }

    protected virtual void OnAnimDestroy(UiAnim inAnim)
    {
        // Only the list entry is removed. The In and Out totals stay as they were until the next
        // CacheAnims.
        mAnims.Remove(inAnim);
    }
}
