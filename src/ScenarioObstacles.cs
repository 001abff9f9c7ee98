/*
 * Components that tag a scene object with an obstacle type and difficulty.
 */
using UnityEngine;

public class ScenarioObstacles : MonoBehaviour {

    public ObstacleType _Type;
    public ObstaclesDifficulty _Difficulty;

}

public class ObCliff: ScenarioObstacles
{
}

public class ObBoat : ScenarioObstacles
{
}
