using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Predicts a kicked ball's flight in plain maths, step by physics step, the way KickHandler and
/// the engine move it: each fixed step the curl pushes the velocity sideways
/// (Cross(curl · ramp, velocity) · dt, the ramp falling from curlRampDownDuration to 0 over the
/// first second), then gravity is added to the velocity and the velocity to the position. The
/// prediction ends where the ball crosses the plane through the target, square to the flat line
/// from the start to the target. UpdateTrajectory draws the flight with the line renderer.
/// </summary>
public class TrajectorySimulator : MonoBehaviour
{
    public LineRenderer _LineRenderer;
    /// <summary>
    /// Longest flight simulated, in seconds.
    /// </summary>
    public float _MaxFlightTime = 5f;

    private Vector3 mBasePoint = Vector3.zero;
    private readonly List<Vector3> mPoints = new List<Vector3>();

    /// <summary>
    /// The point the aim arc is turned to.
    /// </summary>
    public Vector3 pBasePoint
    {
        get { return mBasePoint; }
    }

    public void SetBasePointToLookAtAim(Vector3 inAim)
    {
        mBasePoint = inAim;
    }

    public void SetLineRendererState(bool inState)
    {
        if (_LineRenderer != null)
            _LineRenderer.enabled = inState;
    }

    /// <summary>
    /// Where the ball kicked from inStartPos with inKickImpulse and curl inCurl (spin about the up
    /// axis, as KickHandler's curl force) crosses the target's plane. inDist is the distance to
    /// the target and inKickDistance the launch speed; they bound how long the flight is
    /// followed. Without a crossing within that time the last point reached is returned.
    /// </summary>
    public Vector3 GetPredictedEndPoint(float inDist, float inKickDistance, float inCurlRampDownDuration, Vector3 inCurl,
                                        Vector3 inKickImpulse, Vector3 inStartPos, Vector3 inWorldTarget)
    {
        return Simulate(inDist, inKickDistance, inCurlRampDownDuration, inCurl, inKickImpulse, inStartPos, inWorldTarget, null);
    }

    /// <summary>
    /// Draws the predicted flight from inStartPos to the target's plane.
    /// </summary>
    public void UpdateTrajectory(Vector3 inKickImpulse, Vector3 inCurl, Vector3 inStartPos, float inDist, Vector3 inWorldTarget, float inCurlRampDownDuration)
    {
        mPoints.Clear();
        Simulate(inDist, inKickImpulse.magnitude, inCurlRampDownDuration, inCurl, inKickImpulse, inStartPos, inWorldTarget, mPoints);

        if (_LineRenderer != null)
        {
            _LineRenderer.positionCount = mPoints.Count;
            _LineRenderer.SetPositions(mPoints.ToArray());
            _LineRenderer.enabled = true;
        }
    }

    Vector3 Simulate(float inDist, float inKickDistance, float inCurlRampDownDuration, Vector3 inCurl,
                     Vector3 inKickImpulse, Vector3 inStartPos, Vector3 inWorldTarget, List<Vector3> outPoints)
    {
        float dt = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : 0.02f;

        // The plane the flight ends on: through the target, square to the flat start-target line.
        Vector3 flat = inWorldTarget - inStartPos;
        flat.y = 0f;
        if (flat.sqrMagnitude < 1e-8f)
        {
            flat = inKickImpulse;
            flat.y = 0f;
        }
        if (flat.sqrMagnitude < 1e-8f)
        {
            return inStartPos;
        }
        Vector3 normal = flat.normalized;
        float planeDist = Vector3.Dot(inWorldTarget - inStartPos, normal);

        // Followed for as long as the ball takes to go twice the distance at its launch speed,
        // at most _MaxFlightTime.
        float maxTime = _MaxFlightTime;
        if (inKickDistance > 0.01f && inDist > 0f)
        {
            maxTime = Mathf.Min(maxTime, 2f * inDist / inKickDistance + 1f);
        }
        int maxSteps = Mathf.Max(1, Mathf.CeilToInt(maxTime / dt));

        Vector3 position = inStartPos;
        Vector3 velocity = inKickImpulse;
        float elapsed = 0f;
        if (outPoints != null)
            outPoints.Add(position);

        for (int step = 0; step < maxSteps; step++)
        {
            // KickHandler.FixedUpdate: curl ramps down over the first second of flight.
            elapsed += dt;
            float ramp = Mathf.Lerp(inCurlRampDownDuration, 0f, elapsed);
            Vector3 curlForce = inCurl * ramp;
            velocity += Vector3.Cross(curlForce, velocity) * dt;

            // The engine's step: gravity into the velocity, the velocity into the position.
            velocity += Physics.gravity * dt;
            Vector3 next = position + velocity * dt;

            float before = Vector3.Dot(position - inStartPos, normal) - planeDist;
            float after = Vector3.Dot(next - inStartPos, normal) - planeDist;
            if (before < 0f && after >= 0f)
            {
                float t = before / (before - after);
                Vector3 hit = Vector3.Lerp(position, next, t);
                if (outPoints != null)
                    outPoints.Add(hit);
                return hit;
            }

            position = next;
            if (outPoints != null)
                outPoints.Add(position);
        }

        return position;
    }
}
