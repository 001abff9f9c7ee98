using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's state machine. Its states are StateBase components on its child objects, each named
/// as in States ("Home", "MainMenu", "Single Player", ...); ChangeState moves to the state of that
/// name. The machine enters _InitialState in Start, once every state has woken.
/// </summary>
public class BullyFSM : MonoBehaviour
{
	private static BullyFSM mInstance = null;
	private static List<Action<BullyFSM>> mOnCreateListeners = new List<Action<BullyFSM>>();

	/// <summary>
	/// The state entered in Start.
	/// </summary>
	public string _InitialState = States.Home;

	/// <summary>
	/// Raised on every state change, once current is the new state and before the old state's
	/// DeInit and the new state's Init.
	/// </summary>
	public event Action OnStateChange;

	private StateBase mCurrent = null;
	private StateBase mPreviousState = null;

	/// <summary>
	/// The FSM of the scene: the one that has woken, or else the one found in the scene, or null.
	/// </summary>
	public static BullyFSM pInstance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType<BullyFSM>();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// The state the machine is in; null before the first state is entered.
	/// </summary>
	public StateBase current
	{
		get { return mCurrent; }
	}

	/// <summary>
	/// The state the machine was in before the current one; null until the second state.
	/// </summary>
	public StateBase pPreviousState
	{
		get { return mPreviousState; }
	}

	/// <summary>
	/// inListener is called with the FSM when one wakes up. It is not called for an FSM that is
	/// already awake.
	/// </summary>
	public static void AddOnCreateListener(Action<BullyFSM> inListener)
	{
		if (inListener != null && !mOnCreateListeners.Contains(inListener))
		{
			mOnCreateListeners.Add(inListener);
		}
	}

	public static void RemoveOnCreateListener(Action<BullyFSM> inListener)
	{
		mOnCreateListeners.Remove(inListener);
	}

	void Awake()
	{
		mInstance = this;

		// Listeners may remove themselves while they are called.
		List<Action<BullyFSM>> lListeners = new List<Action<BullyFSM>>(mOnCreateListeners);
		for (int i = 0; i < lListeners.Count; i++)
		{
			lListeners[i](this);
		}
	}

	void Start()
	{
		if (mCurrent == null && !string.IsNullOrEmpty(_InitialState))
		{
			ChangeState(_InitialState);
		}
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	/// <summary>
	/// Moves to the state named inStateName: the current state becomes pPreviousState and the
	/// named one current, OnStateChange is raised, then the old state's DeInit and the new state's
	/// Init run. Changing to the current state leaves and enters it again. An unknown name is
	/// logged and the machine stays where it is.
	/// </summary>
	public void ChangeState(string inStateName)
	{
		StateBase lNext = FindState(inStateName);
		if (lNext == null)
		{
			Debug.LogError("BullyFSM: no state named \"" + inStateName + "\"");
			return;
		}

		StateBase lOld = mCurrent;
		mPreviousState = lOld;
		mCurrent = lNext;

		Debug.Log("BullyFSM: " + (lOld != null ? lOld.name : "(none)") + " -> " + lNext.name);

		if (OnStateChange != null)
		{
			OnStateChange();
		}

		if (lOld != null)
		{
			lOld.ExitState();
		}

		// A DeInit may already have moved the machine on; the later change then stands.
		if (mCurrent == lNext)
		{
			lNext.EnterState();
		}
	}

	StateBase FindState(string inStateName)
	{
		StateBase[] lStates = GetComponentsInChildren<StateBase>(true);
		for (int i = 0; i < lStates.Length; i++)
		{
			if (lStates[i].name == inStateName)
			{
				return lStates[i];
			}
		}
		return null;
	}
}
