/*
 * Career map screen that runs after a match result animation. It moves the map's current-level
 * marker forward, plays reward particles and then opens the pre-level UI for the next match.
 * matchList is indexed by the count of completed matches
 * (StageManager.CurrentStageMatchInfo.Length), so the slot at that index is the next match to
 * play. Opening a match is reported only through OnMatchButtonPressed, after a delay, either
 * directly or once the rate-us popup is closed or used. The static award and completion flags are
 * cleared here after their effects have played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using SelneRa.Facebook;

public class CareerMapPanel : GuiPanel 
{

	public static List<MatchSlot> matchList;

	public static bool pShowPreLevelUI = true;

	public static CareerMapPanel pInstance
	{
		get{ return mInstance; }
	}

	public event Action<int> OnMatchButtonPressed;

	public UiRateUs _RateUS;

	public GameObject _CoinsParticles;
	public GameObject _CashParticles;
	public GameObject _ClothingParticles;

	public GameObject _FriendProfile;

	private GameObject mCoinsParticles;
	private GameObject mCashParticles;
	private GameObject mClothingParticles;

	public CareerMapLogic _CareermapLogic;

	public static bool pAwardedCash;
	public static bool pAwardedCoins;
	public static bool pAwardedClothes;

	public GameObject _Player;
	public static bool pMovePlayer;
	public static bool pStageCompleted;

	const string mLastShown = "FBConnect";

	private List<GateSlot> mGates;

	public bool _SalePromoShown = false;

    public Vector3 _PlayerOffset = Vector3.zero;
    public float _PlayerMoveDuration = 1.0f;
	public float _WaitDelay = 1.0f;
	public float _UnlockingDelay = 0.5f;

	static CareerMapPanel mInstance;
	private Vector3 mPlayerStartPos = Vector3.zero;

    public Action OnHidingTrasitionPanel;

    public float _SpringStrength = 1000f;
    private Vector3 mPlayerIconPosition;


	protected override void Awake() 
	{
		base.Awake();
		// The last panel to wake becomes the one returned by pInstance.
		mInstance = this;

		if(_RateUS != null)
		{
			_RateUS.OnClose += HandleOnCloseRateUs;
			_RateUS.OnRateUs+= HandleOnRateUs;
		}
	}

	void HandleOnCloseRateUs ()
	{
		// With 5 completed matches and 7 slots, slot 5 is the next match. Once every slot is
		// completed, nothing is opened.
		if(matchList.Count > StageManager.CurrentStageMatchInfo.Length)
		{
			MatchSlot slot = matchList[StageManager.CurrentStageMatchInfo.Length];
			StartCoroutine(PopPrelevelUI(slot.GetMatchIndex()));
		}	
	}

	void HandleOnRateUs ()
	{
		if(matchList.Count > StageManager.CurrentStageMatchInfo.Length)
		{
			MatchSlot slot = matchList[StageManager.CurrentStageMatchInfo.Length];
			StartCoroutine(PopPrelevelUI(slot.GetMatchIndex()));
		}	
	}

	void Start()
	{
		UIScrollView draggablePanel = gameObject.GetComponentInChildren<UIScrollView>();
		if(draggablePanel != null && draggablePanel.panel != null)
		{
			// Only the clip width changes, to the screen width; the x, y and height values are
			// kept.
			draggablePanel.panel.baseClipRegion = new Vector4(draggablePanel.panel.baseClipRegion.x, 
			                                                  draggablePanel.panel.baseClipRegion.y,
			                                                  UIDisplay.ScreenWidth, 
			                                                  draggablePanel.panel.baseClipRegion.w);
		}
	}

	void OnFinish ()
	{
		if(matchList.Count > StageManager.CurrentStageMatchInfo.Length)
		{
			MatchSlot current = matchList[StageManager.CurrentStageMatchInfo.Length];
			current.SetCurrentLevelStanding(true);
			pMovePlayer = false;
			RemoveParticles();
			if(_RateUS != null)
			{
				// A rating is requested once at least "RateusMinLevel" matches are done, or 12 if
				// the config has no value. Below that, the pre-level UI opens unless the Facebook
				// connect panel is showing.
				if(StageManager.CurrentStageMatchInfo.Length >=GameDataConfig.GetInt("RateusMinLevel",12))
				{
					RequestRatingPanel();
				}
				else if(!FacebookConnectPanel.pIsShown)
				{
					StartCoroutine(PopPrelevelUI(current.GetMatchIndex()));
				}
			}
			else
			{
				StartCoroutine(PopPrelevelUI(current.GetMatchIndex()));
			}
		}
	}

	void RequestRatingPanel()
	{
		_RateUS.Show();
	}

	void RemoveParticles()
	{
		if(mCashParticles != null)
		{
			Destroy(mCashParticles);
		}

		if(mCoinsParticles != null)
		{
			Destroy(mCoinsParticles);
		}

		if(mClothingParticles != null)
		{
			Destroy(mClothingParticles);
		}
	}

	IEnumerator PopPrelevelUI(int inMatchId)
	{
		// Waits _UnlockingDelay seconds, then raises OnMatchButtonPressed with the match index and
		// allows the pre-level UI again.
		yield return new WaitForSeconds(_UnlockingDelay);
		HandleMatchSlotPress(true,inMatchId);
		pShowPreLevelUI = true;
	}

	protected override void OnShown ()
	{
		base.OnShown ();
		
		StageManager.pReduceEnergyForRound = false;
		if(PlayerModelAligner.Instance != null)
		{
			PlayerModelAligner.Instance.SetPositionMode(PositionMode.LockerRoom);
			if(_Player != null)
			{
				_Player.gameObject.SetActive(true);
				// Moves the player object 2000 units below the origin after switching the aligner
				// to locker-room mode.
				_Player.transform.position = Vector3.up * -2000f;
			}
		}
		
		StartCoroutine(HandleShown());
	}

	IEnumerator HandleShown ()
	{
		yield return new WaitForEndOfFrame();
	}

	void OnFBLogin(bool obj)
	{
		// Unsubscribes first, so the handler runs for one login only. The panel is re-shown only
		// while it is active.
		FacebookManager.Instance.OnLogin-=OnFBLogin;
		StageManager.OnFacebookLogin();
		if(gameObject.activeInHierarchy)
		{
			OnShown();
		}
	}

	void HandleCoroutine()
	{
		if(mGates != null)
		{
			StartCoroutine(PlayMoveAnim(mGates)); 
		}
	}

	private IEnumerator PlayMoveAnim(List<GateSlot> gates)
	{
		// The index is incremented and then read back as matchIdx-1, so the slot used is
		// StageManager.currentMatch itself.
		int matchIdx = StageManager.currentMatch;

		matchIdx++;

		yield return new WaitForSeconds(0.5f);

		if(matchList != null)
		{
			matchList[matchIdx-1].SetCurrentLevelStanding(false);
			mPlayerStartPos = matchList[matchIdx-1].transform.parent.position;
		}

		yield return new WaitForSeconds(0.9f);

		// Each award flag is cleared as its particles spawn at the recorded slot position, so one
		// award gives one burst. OnFinish later destroys the particles through RemoveParticles.
		if(pAwardedCash && _CashParticles != null)
		{
			pAwardedCash = false;
			mCashParticles = Instantiate(_CashParticles, mPlayerStartPos, Quaternion.identity) as GameObject;
		}

		if(pAwardedCoins && _CoinsParticles != null)
		{
			pAwardedCoins = false;
			mCoinsParticles = Instantiate(_CoinsParticles, mPlayerStartPos, Quaternion.identity) as GameObject;
		}

		if(pAwardedClothes && _ClothingParticles != null)
		{
			pAwardedClothes = false;
			mClothingParticles = Instantiate(_ClothingParticles, mPlayerStartPos, Quaternion.identity) as GameObject;
		}

		yield return new WaitForSeconds(_WaitDelay);

		// After _WaitDelay, a completed stage resets the movement and completion flags and allows
		// the pre-level UI again.
		if(pStageCompleted)
		{
			pShowPreLevelUI = true;
			pStageCompleted = false;
			pMovePlayer = false;
		
		}
    }

	protected override void OnAnimDone (UiAnim anim3D, string inAnimName)
	{
		base.OnAnimDone (anim3D, inAnimName);
		// The four stage intro animations end the sequence through OnFinish. "Achieved" is passed
		// on to the slot of the current match.
		if(inAnimName == "Backlot" || inAnimName == "Junior" || inAnimName == "National" || inAnimName == "World")
		{	
			OnFinish ();
		}
		else if(inAnimName == "Achieved")
		{
			matchList[StageManager.currentMatch].OnAnimDone(inAnimName);
		}
	}
	
	void HandleMatchSlotPress (bool loadMatch, int matchIndex)
	{
		// Nothing is raised when loadMatch is false.
		if(loadMatch)
		{
			OnMatchButtonPressed(matchIndex);
		}
	}
	
}
