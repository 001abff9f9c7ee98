/*
 * Serializable bundles of scene references and camera tuning values set in the inspector.
 * TurnBasedStateLogic passes a TurnBasedReferences instance to the match manager and copies its
 * Cinemachine brain and virtual camera across. Those two references are private serialized fields
 * exposed read-only, so other code can read but not reassign them.
 */
using UnityEngine;
using Cinemachine;
using System;
using UnityEngine.Playables;
using BRADADEX;


[Serializable]
public class TurnBasedReferences
{
    public MatchData _TempMatch;
    public MatchData _TempMatchInternational;
    public MatchData _TempMatchStreet;
    public MatchData _TempMatchCityGround;
    public MatchLogic _MatchLogic;
    public UITurnbased _Hud;
    public TalmeVia.GamePlay.Transition.TurnbasedTransition _TurnbasedTransition;
    public TalmeVia.GamePlay.RecapCapture.GoalRecap _GoalRecap;
    public TurnbasedCinemachineCameraSettings _CinemachineCamSettings;

    [SerializeField] private CinemachineBrain mPlayerCineMachineBrain = null;
    [SerializeField] private CinemachineVirtualCamera mPlayerVirtualCamera = null;
    public CinemachineBrain pPlayerCineMachineBrain { get { return mPlayerCineMachineBrain; } }
    public CinemachineVirtualCamera pPlayerVirtualCamera { get { return mPlayerVirtualCamera; } }
}

[Serializable]
public class TurnbasedCinemachineCameraSettings
{
    public float _CameraTurnSpeed = 0.5f;
    public float _HighSpeedDamp = 0.6f;
    public float _InitialSpeedDamp = 1f;
    public float _DecreaseSpeedDamp = 1.1f;
    public float _BallRoatationPerSec = 250;
}
