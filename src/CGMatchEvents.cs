/*
 * Collects one match's events into a single shared table keyed by event name, which the
 * end-of-match report reads through pEvents. Single values go through Record, which overwrites, so
 * the last call for a name wins. Per-shot and per-audible values go through Append, which keeps
 * every call's value, in call order, in a List<object> under its name. Only Clear empties the
 * table, so it must run before each match or the lists carry over from the last one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The events of a multiplayer match kept for its end-of-match report: the match, its outcome and
/// time, the scenarios, kicks, curve, goals, saves, abilities and audibles. Each Record call sets
/// (or, for counted events, adds to) its value in pEvents; Clear starts a new match.
/// </summary>
public static class CGMatchEvents
{
    /// <summary>
    /// Values are boxed: int, float, string, Vector3 or, for appended events, List&lt;object&gt;.
    /// </summary>
    private static readonly Dictionary<string, object> mEvents = new Dictionary<string, object>();

    /// <summary>
    /// The events recorded since the last Clear, by name.
    /// </summary>
    public static Dictionary<string, object> pEvents
    {
        // This is the live table, not a copy: later records show up in it, and changes made
        // through it stick.
        get { return mEvents; }
    }

    public static void Clear()
    {
        mEvents.Clear();
    }

    #region Match
    public static void RecordMatchIdEvent(object inMatchId)
    {
        Record("MatchId", inMatchId);
    }

    public static void RecordMatchTypeEvent(string inMatchType)
    {
        Record("MatchType", inMatchType);
    }

    public static void RecordMatchOutcomeEvent(string inOutcome)
    {
        Record("MatchOutcome", inOutcome);
    }

    public static void RecordMatchTimeEvent(float inSeconds)
    {
        Record("MatchTime", inSeconds);
    }

    public static void RecordMatchLootBagEvent(object inBagId)
    {
        Record("MatchLootBag", inBagId);
    }

    public static void RecordMedalsEarnedEvent(int inMedals)
    {
        Record("MedalsEarned", inMedals);
    }
    #endregion

    #region Shots
    public static void RecordScenarioChosenEvent(string inScenario)
    {
        Append("ScenariosChosen", inScenario);
    }

    public static void RecordBallPositionBeforeKickEvent(Vector3 inPosition)
    {
        Append("BallPositionsBeforeKick", inPosition);
    }

    public static void RecordKickedTimeEvent(float inSeconds)
    {
        Append("KickedTimes", inSeconds);
    }

    public static void RecordCurveAppliedEvent(float inCurve)
    {
        Append("CurvesApplied", inCurve);
    }

    public static void RecordGoalStatusEvent(bool inGoal)
    {
        Append("GoalStatuses", inGoal);
    }

    public static void RecordGoaliePositionOnMissOrGoal(Vector3 inPosition)
    {
        Append("GoaliePositions", inPosition);
    }

    /// <summary>
    /// The value is set, not added: recording 2 and then 3 leaves 3.
    /// </summary>
    public static void RecordDefenderSavesEvent(int inSaves)
    {
        Record("DefenderSaves", inSaves);
    }

    public static void RecordGoalieSavesEvent(int inSaves)
    {
        Record("GoalieSaves", inSaves);
    }

    public static void RecordPlayerAbilitiesUsed(int inCount)
    {
        Record("PlayerAbilitiesUsed", inCount);
    }

    public static void RecordOpponentAbilitiesUsed(int inCount)
    {
        Record("OpponentAbilitiesUsed", inCount);
    }
    #endregion

    #region Audibles
    public static void RecordAudiblesShownEvent(IEnumerable inCards)
    {
        // One showing becomes one comma-joined string in the AudiblesShown list, so cards A, B and
        // C give "A,B,C"; a null or empty collection still appends an empty string.
        StringBuilder cards = new StringBuilder();
        if (inCards != null)
        {
            foreach (object card in inCards)
            {
                if (cards.Length > 0)
                    cards.Append(',');
                cards.Append(card);
            }
        }
        Append("AudiblesShown", cards.ToString());
    }

    public static void RecordAudiblesChosenEvent(string inAudible)
    {
        Append("AudiblesChosen", inAudible);
    }

    public static void RecordAudiblesChosenTimeEvent(float inSeconds)
    {
        Append("AudiblesChosenTimes", inSeconds);
    }
    #endregion

    static void Record(string inName, object inValue)
    {
        // The indexer adds or replaces, so a name already present does not throw.
        mEvents[inName] = inValue;
    }

    static void Append(string inName, object inValue)
    {
        object list;
        // If the name holds a value that is not a list, such as one set by Record under the same
        // name, that value is replaced by a new list.
        if (!mEvents.TryGetValue(inName, out list) || !(list is List<object>))
        {
            list = new List<object>();
            mEvents[inName] = list;
        }
        ((List<object>)list).Add(inValue);
    }
}
