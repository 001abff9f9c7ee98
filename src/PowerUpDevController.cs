/*
 * Provides an on-screen debug panel that kicks a ball, once or on repeat, with a chosen powerup
 * effect attached, for testing powerups. Each cycle runs on coroutines: a reset at 0 s,
 * ActivatePowerup at activationDelay, which freezes the ball and spawns the effect, then DoOneShot
 * at kickDelay + activationDelay, which releases and kicks it. In Repeat state, Update starts a
 * new cycle each time timeSinceLastKick reaches ballLifeTime. Effects collected in
 * currentPowerupEffects receive kick, goal and end-of-scenario callbacks until CleanupEffects
 * removes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerUpDevController : MonoBehaviour
{
    public Rect guiBox;
    /// <summary>
    /// Indexed by (int)powerup, so the prefab order must follow the PowerupType values.
    /// </summary>
    public GameObject[] powerupPrefabs;

    public float kickPower;
    public CollisionAnnouncer ball;
    public Goal goal;

    private float timeSinceLastKick = 0f;
    private float activationDelay = 1f;
    private float kickDelay = 1f;
    private Rigidbody ballRigidbody;

    public PowerUpDevController.State state = State.Idle;

    public PowerupType powerup;

    private List<PowerupEffect> currentPowerupEffects = new List<PowerupEffect>();

    #region Camera
    public Camera kickCam;
    public Camera goalCam;
    #endregion

    private float ballLifeTime = 2f;
    public Transform ballKickPosition;

    /// <summary>
    /// Only Repeat drives Update; OneShot is never assigned here, and the buttons all switch to
    /// Idle.
    /// </summary>
    public enum State { Repeat, OneShot, Idle }

    #region Gui
    private string RepeatBoxText
    {
        get
        {
            if (!IsRepeating)
            {
                return "Start Repeat";
            }

            return "Stop Repeat";
        }
    }
    #endregion

    public bool IsRepeating
    {
        get
        {
            return state == State.Repeat;
        }
    }

    void Start()
    {
        timeSinceLastKick = this.ballLifeTime;
        ballRigidbody = ball.rigidbody;

        Goal.OnGoal += HandleGoal;

        goalCam.enabled = false;
        kickCam.enabled = true;       
        // With defaults, 2 + 1 + 1 = 4 s.
        ballLifeTime += kickDelay + activationDelay;              
        StartCoroutine(ResetBallInTime(0f));
    }

    void HandleGoal(Rigidbody scoredBall)
    {
        foreach(PowerupEffect pe in currentPowerupEffects)
        {
            pe.HandleOnGoal();
        }
    }

    void ToggleCams()
    {
        goalCam.enabled = !goalCam.enabled;
        // Copies the opposite of goalCam's new state, so exactly one camera stays enabled.
        kickCam.enabled = !goalCam.enabled;
    }

// Update is called once per frame
	void Update () {
	    
        if (IsRepeating && timeSinceLastKick >= ballLifeTime)
        {
            timeSinceLastKick = 0f;

            // Cancels the previous cycle's pending reset. With defaults the kick lands at 2 s and
            // schedules a reset at 2 + 4 = 6 s, but Update restarts at 4 s, so the restart always
            // comes first.
            StopAllCoroutines();
            StartCoroutine(ResetBallInTime(0f));
            StartCoroutine(DoOneShot(kickDelay + activationDelay));
            StartCoroutine(ActivatePowerup(activationDelay));
        }

        // Added after the check, so a new cycle counts up from zero.
        timeSinceLastKick += Time.deltaTime;                   
	}

    IEnumerator DoOneShot(float delay, bool resetAfter = true)
    {        
        yield return new WaitForSeconds(delay);
        // Undoes the kinematic state set by ActivatePowerup; the velocity is set after this.
        ballRigidbody.isKinematic = false;
        ball.rigidbody.velocity = ballKickPosition.forward * kickPower;
        foreach (PowerupEffect pe in currentPowerupEffects)
        {
            pe.HandleOnKick();
        }
        if (resetAfter)
        {
            // The Kick button passes false, so the ball stays in play until Clean Up.
            StartCoroutine(ResetBallInTime(this.ballLifeTime));
        }
    }

    IEnumerator ResetBallInTime(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Effects end before the ball is moved back to the kick spot.
        this.CleanupEffects();
                
        this.ballRigidbody.position = ballKickPosition.position;
        this.ballRigidbody.velocity = Vector3.zero;
        this.ballRigidbody.angularVelocity = Vector3.zero;
        this.goal.Reset();
    }

    IEnumerator ActivatePowerup(float delay)
    {
        yield return new WaitForSeconds(delay);
        ballRigidbody.isKinematic = true;
        // Spawned at the ball's current position.
        GameObject powerupGO = (GameObject)Object.Instantiate(powerupPrefabs[(int)powerup], ballRigidbody.position, Quaternion.identity);
        PowerupEffect pe = powerupGO.GetComponent<PowerupEffect>();
        currentPowerupEffects.Add(pe);
    }

    public void CleanupEffects()
    {
        // Removes the front entry each time, so every effect gets HandleEndScenario once and the
        // list ends empty.
        while(currentPowerupEffects.Count > 0)
        {
            currentPowerupEffects[0].HandleEndScenario();  
            currentPowerupEffects.RemoveAt(0);          
        }

        TrailRenderer tailRend = ball.GetComponent<TrailRenderer>();
        // Zero trail time leaves no trail behind the ball.
        tailRend.time = 0f;
    }

    void OnGUI()
    {
        GUILayout.BeginArea(guiBox);
            GUILayout.BeginVertical();
                GUILayout.Label("Ball Life Time: " + this.ballLifeTime);
                // The slider's minimum keeps the lifetime at least 1 s beyond the kick time; with
                // 1 s delays that minimum is 3 s.
                this.ballLifeTime = GUILayout.HorizontalSlider(this.ballLifeTime, this.kickDelay + this.activationDelay + 1f, 8f);
                GUILayout.Label("Kick Power: " + this.kickPower);
                this.kickPower = GUILayout.HorizontalSlider(this.kickPower, 1f, 35f);
                GUILayout.Label("Kick Delay: " + this.kickDelay);
                this.kickDelay = GUILayout.HorizontalSlider(this.kickDelay, .1f, 15f);
                GUILayout.Label("PE Activation Delay: " + this.activationDelay);
                this.activationDelay = GUILayout.HorizontalSlider(this.activationDelay, .1f, 15f);
    

                GUILayout.Label("Powerup: " + this.powerup);
                GUILayout.BeginHorizontal();
                    if(GUILayout.Button("Fire")) { this.powerup = PowerupType.FireBall; }
                    if(GUILayout.Button("Freeze")) { this.powerup = PowerupType.FreezeBall; }
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                    if (GUILayout.Button("Golden")) { this.powerup = PowerupType.GoldenBall; }
                    if (GUILayout.Button("Magnet")) { this.powerup = PowerupType.MagnetBall; }
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                    if (GUILayout.Button("Multi")) { this.powerup = PowerupType.MultiBall; }
                GUILayout.EndHorizontal();


                GUILayout.Space(25f);
                if(GUILayout.Button(this.RepeatBoxText)) 
                { 
                    if(IsRepeating)
                    {
                        state = State.Idle;
                    }
                    else
                    {
                        state = State.Repeat;                        
                    }
                }

                // Runs one cycle like Repeat, but switches to Idle, so Update does not schedule
                // another.
                if(GUILayout.Button("OneShot")) { this.state = State.Idle; this.StopAllCoroutines(); StartCoroutine(ResetBallInTime(0f)); StartCoroutine(DoOneShot(kickDelay + activationDelay)); StartCoroutine(ActivatePowerup(activationDelay));}

                GUILayout.Space(25f);
                if(GUILayout.Button("Switch Cameras")) { ToggleCams(); }

                GUILayout.Space(25f);
                // Activate and Kick do not stop running coroutines, so they add to any cycle
                // already pending.
                if(GUILayout.Button("Activate")) { this.state = State.Idle; StartCoroutine(ActivatePowerup(0f));}
                if(GUILayout.Button("Kick")) { this.state = State.Idle; StartCoroutine(DoOneShot(0f, false)); }
                if(GUILayout.Button("Clean Up")) { this.state = State.Idle; this.StopAllCoroutines(); StartCoroutine(ResetBallInTime(0f)); }
            GUILayout.EndVertical();  
        GUILayout.EndArea();
    }
}
