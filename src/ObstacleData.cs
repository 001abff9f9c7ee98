using System;
using UnityEngine;

/// <summary>
/// A defender or other obstacle of a scenario: what it is, where it stands, how hard it plays
/// and, for approaching defenders, the points it runs to.
/// </summary>
[Serializable]
public class ObstacleData
{
    /// <summary>
    /// A stop on an approaching defender's run: how far along the run (0..1) and how long it waits
    /// there (a negative wait keeps it standing in the defence).
    /// </summary>
    [Serializable]
    public class ApproachPoint
    {
        public float _NormalizedApproachPos;
        public float _ApproachDelay;
    }

    public ObstacleType type = ObstacleType.StationaryDefender;
    public Vector3 position = Vector3.zero;
    public Vector3 rotation = Vector3.zero;
    public ObstaclesDifficulty _DefenderDifficulty = ObstaclesDifficulty.EASY;
    public ApproachPoint[] _ApproachPoints = new ApproachPoint[0];
    /// <summary>
    /// For moving and strafing defenders: how far they move, and where along that (0..1) they
    /// start.
    /// </summary>
    public float moveDistance;
    public float normalizedPos;

    /// <summary>
    /// Training dummies only stand in training rounds.
    /// </summary>
    public static bool IsTypeDummy(ObstacleType inType)
    {
        return inType == ObstacleType.TrainingDummy;
    }
}
