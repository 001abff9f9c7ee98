/*
 * Component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class UserDataBehaviorHelper : MonoBehaviour {

	void Start() {
	}
	void Update () {
	}
}
