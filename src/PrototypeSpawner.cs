/*
 * Picks random spawn points around this object within per-stage distance and angle limits, and
 * draws the allowed band in the editor. GetPosition finds a stage's constraints by linear search,
 * draws a random distance and angle, and adds the resulting offset to this object's position. The
 * min and max properties read displayStage's constraints for the gizmo drawing.
 */
using System;
using UnityEngine;

public class PrototypeSpawner : MonoBehaviour {
	[System.Serializable]
	public class SpawnerConstraints {
		public Stage stage;
		public float minDistance = 5;
		public float maxDistance = 25;
		[Range(0, 360)]
		public int minAngle = 15;
		[Range(0, 360)]
		public int maxAngle = 45;
	}

	public SpawnerConstraints[] constraints;
    public Stage displayStage;

	public float minDistance {
		get {
			return GetConstraint (displayStage).minDistance;
		}
	}
	public float maxDistance {
		get {
			return GetConstraint (displayStage). maxDistance;
		}
	}
	public int minAngle {
		get {
			return GetConstraint (displayStage).minAngle;
		}
	}
	public int maxAngle {
		get {
			return GetConstraint (displayStage).maxAngle;
		}
	}

	private SpawnerConstraints GetConstraint(Stage stage) {
		foreach (SpawnerConstraints sconst in constraints) {
			if (sconst.stage == stage) {
				return sconst;
			}
		}
		return null;
	} 

	public Vector3 GetPosition(Stage stage) {
		SpawnerConstraints sconstraint = GetConstraint (stage);
		var distanceFromTarget = UnityEngine.Random.Range (sconstraint.minDistance, sconstraint.maxDistance);
		// The integer overload of Range excludes the maximum, so minAngle 15 and maxAngle 45 give
		// angles 15 to 44.
		var s = UnityEngine.Random.Range (sconstraint.minAngle, sconstraint.maxAngle);

        return transform.position + CalcPointAtAngle(90f + s, distanceFromTarget);
	}

	/// <summary>
	/// Angle 0 points along +Z and 90 along +X in the XZ plane; e.g. 105 degrees with radius 10
	/// gives about (9.66, 0, -2.59).
	/// </summary>
	private Vector3 CalcPointAtAngle(float angle, float radius) {
		angle = Mathf.Repeat(angle, 360);
		angle *= Mathf.Deg2Rad;
		var forward = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * radius;
        return forward;
	}

	void OnDrawGizmos() {
		if (constraints.Length <= 0) {
			return;
		}
		Gizmos.color = Color.blue;
        
        Gizmos.color = Color.red;

        // Draws the arc in 10-degree segments; integer division drops any remainder, so 15 to 50
        // still gives 3 segments ending at 45.
        for (int i = 0; i < (maxAngle-minAngle) / 10; i++) {
            float from = i * 10;
            float to = (i+1) * 10;
            Gizmos.DrawLine(transform.position + CalcPointAtAngle(90+minAngle+from, minDistance), transform.position + CalcPointAtAngle(90+minAngle+to, minDistance));
        }
        
        Gizmos.color = Color.blue;
        for (int i = 0; i < (maxAngle-minAngle) / 10; i++) {
            float from = i * 10;
            float to = (i+1) * 10;
            Gizmos.DrawLine(transform.position + CalcPointAtAngle(90+minAngle+from, maxDistance), transform.position + CalcPointAtAngle(90+minAngle+to, maxDistance));
        }
        Gizmos.color = Color.cyan;

    }
}
