using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// One shot's result; persisted fields are the ball position, powerups, score, miss flag and
/// scenario ID.
/// </summary>
[System.Serializable]
public class ScenarioScoreRecord
{
	public float relBallPositionX;
	public float relBallPositionY;

	/// <summary>
	/// Point values per landing zone, overwritten by ScoringSystem when its setup loads.
	/// </summary>
	[JsonIgnore]
	public static int _InnerGoalScore = 10;
	[JsonIgnore]
	public static int _MidGoalScore = 20;
	[JsonIgnore]
	public static int _OuterGoalScore = 30;

	/// <summary>
	/// Raised with the computed score and landing zone index.
	/// </summary>
	[JsonIgnore]
	public static event Action<int, int> OnScoreRecorded;

	public PowerupType[] powerupsUsed;
	public int score;
	private int mScoreBonus;

	private float _scenarioMultiplier;

    public bool miss;
    public int scenarioID;

	/// <summary>
	/// constructor for ScenarioScoreRecord
	/// </summary>
	/// <param name="goal">Whether this is a goal or miss</param>
	/// <param name="multiplier">Gesture multiplier.</param>
	/// <param name="ballPos">The ball's final position (i.e. flight impact position).</param>
	/// <param name="scenarioID">Index of the scenario played. This is the index of the scenario in the scenarios list for a match.</param>
	/// <param name="matchID">Index of the match played. This is the index of the match in the list of matches for a stage.</param>
	/// <param name="stage">Stage played</param>
	/// <param name="powerupsUsed">List of powerups used in the scenario</param>
	/// <param name="broadcastEvent">Inform that score has been recorded</param>
	/// <param name="inScoreRange">Indicates where the ball landed</param>
	public ScenarioScoreRecord(bool goal, float multiplier, Vector2 ballPos, int scenarioID, int matchID, Stage stage, PowerupType[] powerupsUsed, bool broadcastEvent = true, int inScoreRange = 0, int inScoreBonus = 0)
	{
        this.scenarioID = scenarioID;
		relBallPosition = ballPos;
		Goal = goal;
		// Bonus and multiplier must be set before CalcScore, which reads both.
		mScoreBonus = inScoreBonus;	
        ScenarioMultiplier = multiplier;
		int s = CalcScore(matchID, stage, inScoreRange);
		if (OnScoreRecorded != null && broadcastEvent)
		{
			OnScoreRecorded(s, inScoreRange);
		}
        this.powerupsUsed = powerupsUsed;
	}

	/// <summary>
	/// Constructor for a goal scenario without score tracking
	/// </summary>
	public ScenarioScoreRecord(float multiplier, Vector2 ballPos)
	{
		relBallPosition = ballPos;
		this.Goal = true;
		ScenarioMultiplier = multiplier;
	}

	/// <summary>
	/// Constructor for a miss scenario
	/// </summary>
	public ScenarioScoreRecord()
	{
		miss = true;
		_scenarioMultiplier = 0;
		relBallPosition = Vector2.zero;
	}

	/// <summary>
	/// Constructor for retrieved ScenarioScoreRecord from log
	/// </summary>
	/// <param name="obj">Data from JSON</param>
	public ScenarioScoreRecord(object obj)
	{
		Dictionary<string, object> data = (Dictionary<string, object>)obj;
        // Read as a number, accepting int or double; the setter lifts it to at least 1.
        ScenarioMultiplier = Convert.ToSingle(data["ScenarioMultiplier"]);
		object ballPosX = data["relBallPositionX"];
		// JSON numbers may arrive as double or int, so both forms are accepted.
		if (ballPosX.GetType().ToString().ToLower().Contains("double"))
		{
			relBallPositionX = (float)(double)ballPosX;
		}
		else
		{
			relBallPositionX = (int)ballPosX;
		}
		object ballPosY = data["relBallPositionY"];
		if (ballPosY.GetType().ToString().ToLower().Contains("double"))
		{
			relBallPositionY = (float)(double)ballPosY;
		}
		else
		{
			relBallPositionY = (int)ballPosY;
		}
		// Read but unused; the key may be absent.
		object gestureResult;
		data.TryGetValue("gestureResult", out gestureResult);
		List<object> usedPowerupRecords = new List<object>((object[])data["powerupsUsed"]);
		List<PowerupType> usedPowerupTypes = new List<PowerupType>();
		foreach (var item in usedPowerupRecords)
		{
			usedPowerupTypes.Add((PowerupType)Enum.Parse(typeof(PowerupType), (string)item));
		}
		usedPowerupRecords.Clear();
        powerupsUsed = usedPowerupTypes.ToArray();
        usedPowerupTypes.Clear();
        score = (int)data["score"];
		miss = (bool)data["miss"];
		scenarioID = (int)data["scenarioID"];
	}

	[JsonIgnore]
	public Vector2 relBallPosition
	{
		get
		{
			return new Vector2(relBallPositionX, relBallPositionY);
		}
		set
		{
			Vector2 retrieved = value;
			relBallPositionX = retrieved.x;
			relBallPositionY = retrieved.y;
		}
	}

    //Calculates score based on type of goal/miss
	public int CalcScore(int matchIndex, Stage stage, int inScoreRangeIdx)
	{
        // Misses keep their existing score. Zone 0 or an unknown index gives 0 base points but
        // still adds the bonus, e.g. zone 2 with 20 points, multiplier 1.5 and bonus 5 gives 35.
        if (Goal)
        {
            float newScore = 0;
            //Based on score configuration
            switch(inScoreRangeIdx)
            {
                case (1):
                    newScore = _InnerGoalScore;
                    break;
                case (2):
                    newScore = _MidGoalScore;
                    break;
                case (3):
                    newScore = _OuterGoalScore;
                    break;
            }
            newScore *= this.ScenarioMultiplier;
			score = Mathf.RoundToInt(newScore);
            //Based on match score bonus values
			score += mScoreBonus;
        }
        return score;
	}


    /// <summary>
    /// Distance from the ball to a reference line or corner, with x mirrored so both sides score
    /// alike and both axes clamped to 0..3.53 by 0..2.38.
    /// </summary>
    public static float CalcScoringDistance (Vector2 relBallPosition) {
        
        Vector2 pos = relBallPosition;

        float tdist;

        // use mirrored value
        if (pos.x < 0) {
            pos.x = -pos.x;
        }

        pos.y = Mathf.Max (pos.y, 0);

        pos.x = Mathf.Min (pos.x, 3.53f);
        pos.y = Mathf.Min (pos.y, 2.38f);

        if (pos.y > 1.19f) {
            
            if (pos.x > 2.34f) {

                // just use hypotenuse because there's a corner
                tdist = new Vector2 (pos.x - 2.34f, pos.y - 1.19f).magnitude;

            } else {
                
                tdist = pos.y - 1.19f;
            }
        } else {

            // use goal post for max diagonal length
            if (3.53f - pos.x > pos.y) {

                // 0.70711 is 1/sqrt(2), giving a distance along the diagonal; negative results are
                // clamped to 0.
                tdist = Mathf.Max ((pos.x - 3.53f + (2.38f - pos.y)) * 0.70711f, 0);

            } else {
                
                tdist = new Vector2 (pos.x - 2.34f, pos.y - 1.19f).magnitude;
            }
        }

        return tdist;
    }

	public float ScenarioMultiplier
	{
		get
		{
			return _scenarioMultiplier;
		}
		set
		{
			// Never below 1, so a miss passing 0 through this setter still stores 1.
			_scenarioMultiplier = value;
            _scenarioMultiplier = Mathf.Max(1, _scenarioMultiplier);
		}
	}

	[JsonIgnore]
	public bool Goal
	{
		get
		{
			return !miss;
		}
		set
		{
            miss = !value;
		}
	}

    public string ToJson(bool debug = false)
    {
        string ret = ExtensionMethods.ToJson(this, false);
        return ret;
    }

	public override string ToString()
	{
		return string.Format("Goal={0}, Scenario={1}, BallPos={2}", Goal, scenarioID, relBallPosition);
	}
}
