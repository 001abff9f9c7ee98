/*
 * Serializable inspector data for a shot setup: player and ball positions, a ball direction from 0
 * to 360, ball motion, a goal-tender flag and defenders that are each static or approaching.
 */
using UnityEngine;
using System;

[Serializable]
public  class ShotScenarioData {
	public Vector3 playerPosition;
	public Vector3 ballPosition;

	[Range(0, 360)]
	public float ballDirection = 90;

    public BallMotion motion = BallMotion.Airborne;

    public bool            goalTender = false;
	public DefenderData[] defenders = new DefenderData[0];
}
[Serializable]
public class DefenderData
{
	public enum Mode {
		Static,
		Approaching,
	}

	public Vector3 position;
	public Mode mode;
}
[Serializable]
public class Kick {        
}
