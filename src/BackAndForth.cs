/*
 * Moves the rigidbody back and forth along x between two points set distanceLeft either side of
 * where it starts, spending moveTime seconds on each leg.
 */
using UnityEngine;

public class BackAndForth : MonoBehaviour {
	
	
	
	public float distanceLeft = 0;
	public float moveTime = 1f;
	
	Vector3 initialPos;
	Vector3 left;
	Vector3 right;

	bool goingLeft = true;
	float timeSinceReverse;
	
	// Use this for initialization
	void Start () {
		initialPos = transform.position;
		
		left = initialPos;
		left.x += distanceLeft;
		
		right = initialPos;
		right.x -= distanceLeft;
	}
	
	// Update is called once per frame
	void Update () {
		
		Vector3 pos = transform.position;
		if( goingLeft )
		{
			// Lerp clamps its fraction to 0..1 and the timer resets on reaching moveTime, so each
			// leg ends on its endpoint; with moveTime 1, half a second into a leg gives the
			// midpoint.
			pos = Vector3.Lerp( right, left, timeSinceReverse / moveTime );
		}
		else
		{
			pos = Vector3.Lerp( left, right, timeSinceReverse / moveTime );
		}
		
		timeSinceReverse += Time.deltaTime;
		if( timeSinceReverse >= moveTime )
		{
			goingLeft = !goingLeft;
			timeSinceReverse = 0;
		}
		
		GetComponent<Rigidbody>().MovePosition( pos );
	}
}
