using System;

/// <summary>
/// Where the object of an obstacle type and difficulty (a boat, the cliff rocks) is loaded from.
/// </summary>
[Serializable]
public class ObstcalesPath
{
    public ObstacleType _Type;
    public ObstaclesDifficulty _Difficulty;
    public string _Path = string.Empty;
}
