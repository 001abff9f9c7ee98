/*
 * Holds a public, inspector-editable list of ScenarioObstacles components.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstaclesParent : MonoBehaviour {

    public List<ScenarioObstacles> _ObstaclesCached = new List<ScenarioObstacles>();
}
