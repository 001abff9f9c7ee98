/*
 * Records the sampled touch path of one flick, with each point holding a screen-pixel position and
 * a camera-viewport position. FlickTracker fills the point lists, adds to the duration every
 * tracked frame and sets the completion flag when the flick ends. FlickInterpreter reads the
 * derived properties to find heading, curl and power, and calls GetWorldTarget to project the
 * final viewport point onto the goal plane. Most accessors index the kept-point list directly, so
 * they need at least one point, and some need two.
 */
using System.Collections.Generic;
using System;
using SelneRa;
using UnityEngine;

public class FlickDataPoint
{
	public Vector3 screenPos;
	public Vector3 viewportPos;

	public FlickDataPoint(Vector3 screenPos, Vector3 viewportPos)
	{
		this.screenPos = screenPos;
		this.viewportPos = viewportPos;
	}

	public override string ToString()
	{
		return "[FlickDataPoint]\n"
			+ "    -  screenPos: " + screenPos + "\n"
			+ "    -  viewportPos: " + viewportPos;
	}
}

public class FlickData
{
	public int numNewDataPointsSinceLastContinue;
	public float duration;
	public bool isComplete;

	/// <summary>
	/// Every tracked sample goes into unfilteredDataPoints. Only samples that moved far enough from
	/// the last kept point also go into dataPoints, and then the same object sits in both lists.
	/// </summary>
	public List<FlickDataPoint> unfilteredDataPoints = new List<FlickDataPoint>();
	public List<FlickDataPoint> dataPoints = new List<FlickDataPoint>();

	public int LastIndex
	{
		// Gives -1 when the list is empty, so LastScreenPos, LastDataPoint and FirstDataPoint
		// throw on an empty flick.
		get { return dataPoints.Count - 1; }
	}

	public Vector3 LastScreenPos
	{
		get { return dataPoints[LastIndex].screenPos; }
	}

	public bool HasData
	{
		get
		{
			if( (dataPoints != null) && (dataPoints.Count > 0))
				return true;
			return false;
		}

	}

	public FlickDataPoint FirstDataPoint
	{
		get
		{
			return dataPoints[0];
		}
	}

	public FlickDataPoint LastDataPoint
	{
		get
		{
			return dataPoints[LastIndex];
		}
	}

	
	public Vector2 LastScreenInches
	{
		get
		{
			try
			{
				// Gives the last step between kept points in inches, as a pixel difference divided
				// by DPI; the z component is dropped by the Vector2 conversion. With fewer than
				// two points the index throws, and the catch returns zero.
				return (LastScreenPos - dataPoints[dataPoints.Count - 2].screenPos) / FlickTracker.DPI;
			}
			catch
			{
				return Vector2.zero;
			}
		}
	}

	Vector3? _screenHeading;
	int lastDataPointsCount_ScreenHeading;
	public Vector3 ScreenHeading
	{
		get
		{
			// The result is cached and recomputed only when the point count changes. Example:
			// points (0,0), (2,0) and (4,0) have a mean of (2,0), so the heading is (2,0) minus
			// (0,0), which is (2,0).
			if (!_screenHeading.HasValue || lastDataPointsCount_ScreenHeading != dataPoints.Count)
			{
				var samples = Vector3.zero;
				lastDataPointsCount_ScreenHeading = dataPoints.Count;
				foreach (var d in dataPoints)
					samples += d.screenPos;

				samples /= (float)dataPoints.Count;
				_screenHeading = (samples - dataPoints [0].screenPos);
			}

			return _screenHeading.Value;
		}
	}

	public Vector3 LastViewportDelta
	{
		get
		{
			// Needs two kept points; otherwise there is no delta and zero is returned.
			if (dataPoints.Count >= 2)
				return dataPoints[dataPoints.Count - 1].viewportPos - dataPoints[dataPoints.Count - 2].viewportPos;
			return Vector3.zero;
		}
	}

	public override string ToString(){
		return "[FlickData:\n" +
			"DataPoints=" + dataPoints.Count + "\n" +
			"RawDataPoints=" + unfilteredDataPoints.Count + "\n" +
			"FirstDataPoint=" + FirstDataPoint + "\n" +
			"LastDataPoint=" + LastDataPoint + "\n" +
			"LastScreenInches=" + LastScreenInches + "\n" +
			"ScreenHeading=" + ScreenHeading + "\n" +
			"LastViewportDelta=" + LastViewportDelta + "]";
	}

	public bool GetWorldTarget( Camera cam, Vector2 latestViewPort, Transform goalBottomCenter, float goalHeight, float targetZ, out Vector3 worldTarget){
		// The plane's normal is the opposite of the goal's forward, and the plane passes through
		// the goal's bottom center.
		var goalPlane = new Plane( goalBottomCenter.forward * -1, goalBottomCenter.position );

		Vector3 rayViewPort = new Vector3(latestViewPort.x, latestViewPort.y, targetZ);
		Vector3 rayScreen = cam.ViewportToScreenPoint(rayViewPort);

		Ray ray = cam.ScreenPointToRay(rayScreen);

		float enter = 0f;

		if (goalPlane.Raycast(ray, out enter))
		{
			worldTarget = ray.GetPoint(enter);
			// Lerp clamps t to [0,1], so this clamps y between 0 and goalHeight. With goalHeight
			// 2.6, a hit at y 3.5 becomes 2.6 and a hit at y -0.2 becomes 0.
			worldTarget.y = Mathf.Lerp (0f, goalHeight, worldTarget.y / goalHeight);
			return true;
		}

	    // The ray misses when it runs parallel to the plane or points away from it, and callers
	    // then treat the target as invalid.
	    worldTarget = Vector3.zero;
		return false;
	}


}
