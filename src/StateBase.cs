using UnityEngine;

/// <summary>
/// One state of the game's BullyFSM, on a child object of the FSM named as in States. The FSM
/// calls Init when the state is entered and DeInit when it is left; isRunning is true in between.
/// State objects stay active all the time, so their handlers check isRunning.
/// </summary>
public class StateBase : MonoBehaviour
{
	private BullyFSM mFsm = null;
	private bool mIsRunning = false;

	/// <summary>
	/// The FSM this state belongs to.
	/// </summary>
	protected BullyFSM fsm
	{
		get
		{
			if (mFsm == null)
			{
				mFsm = GetComponentInParent<BullyFSM>();
			}
			if (mFsm == null)
			{
				mFsm = BullyFSM.pInstance;
			}
			return mFsm;
		}
	}

	/// <summary>
	/// True while this is the FSM's current state.
	/// </summary>
	public bool isRunning
	{
		get { return mIsRunning; }
	}

	void Awake()
	{
		OnAwake();
	}

	/// <summary>
	/// Called once from Awake; states set up their listeners here.
	/// </summary>
	protected virtual void OnAwake()
	{
	}

	/// <summary>
	/// Called when the FSM enters this state.
	/// </summary>
	protected virtual void Init()
	{
		mIsRunning = true;
	}

	/// <summary>
	/// Called when the FSM leaves this state.
	/// </summary>
	protected virtual void DeInit()
	{
		mIsRunning = false;
	}

	/// <summary>
	/// Entry from the FSM: the state runs from here on, whether or not an override calls
	/// base.Init.
	/// </summary>
	internal void EnterState()
	{
		mIsRunning = true;
		Init();
	}

	/// <summary>
	/// Exit from the FSM: the state stops running, whether or not an override calls base.DeInit.
	/// </summary>
	internal void ExitState()
	{
		mIsRunning = false;
		DeInit();
	}
}
