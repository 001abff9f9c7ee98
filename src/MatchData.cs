using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One match of a stage pack (the stage bundles hold these as data objects): its scenarios, or
/// for career matches the quest with its rounds, the stage it is played on and its bonuses.
/// Blitz, multiplayer and free-kick modes build one at run time with CreateInstance.
/// </summary>
public class MatchData : ScriptableObject
{
    /// <summary>
    /// The mode a match is played in. Quest and QUEST name the career quest mode (the same
    /// value as Career: the score, scenario count and pause menu of a career match go through
    /// them); Stage, Custom and Friendly are kept for the callers that name them.
    /// </summary>
    public enum Type
    {
        Career,
        Blitz,
        Challenge,
        FREEKICK,
        FTUE,
        Stage,
        Custom,
        Friendly,
        RealTimeMultiplayer,
        TurnBasedMultiplayer,
        TurnbasedTargetShooting,
        Quest = Career,
        QUEST = Career
    }

    /// <summary>
    /// A power-up handed out for free at the start of the match, count charges of it.
    /// </summary>
    [Serializable]
    public class FreePowerup
    {
        public PowerupType powerupType;
        public int count;
    }

    /// <summary>
    /// Position in the stage pack; the packs are sorted by it.
    /// </summary>
    public int id;
    public Type type = Type.Career;
    public Stage stage = Stage.Street;
    /// <summary>
    /// Path of the stadium object to load, e.g. "street/Street".
    /// </summary>
    public string stageModel = string.Empty;
    public string defenderUniformBundleName = string.Empty;
    /// <summary>
    /// Points shared out over the scenarios for each goal in blitz.
    /// </summary>
    public int scoreBonus;
    /// <summary>
    /// When set, goalieDifficulty replaces the scenarios' own goalie difficulty.
    /// </summary>
    public bool _OverridScenarioGoalieDifficulty;
    public int goalieDifficulty;
    public List<ScenarioData> scenarios = new List<ScenarioData>();
    public FreePowerup[] powerupList = new FreePowerup[0];
    /// <summary>
    /// The career quest: null for matches without rounds.
    /// </summary>
    public CGQuestData _QuestData;

    /// <summary>
    /// The score of a match in which every shot lands in the best scoring zone: the number of
    /// shots (the shots of every round for a quest) times the best zone's points, plus with
    /// inWithBonus the goal bonus at its multiplier.
    /// </summary>
    public int GetMaxScore(Stage inStage, int inMatchIndex, bool inWithBonus)
    {
        int shots = 0;
        if (_QuestData != null && _QuestData._RoundData != null && _QuestData._RoundData.Count > 0)
        {
            foreach (RoundData round in _QuestData._RoundData)
            {
                shots += round._Type == Quest_Type.SHOOT ? round._NumberOfShots : round._Scenarios.Count;
            }
        }
        else if (scenarios != null)
        {
            shots = scenarios.Count;
        }

        int bestShot = Mathf.Max(ScenarioScoreRecord._InnerGoalScore, Mathf.Max(ScenarioScoreRecord._MidGoalScore, ScenarioScoreRecord._OuterGoalScore));
        float maxScore = shots * bestShot;
        if (inWithBonus)
        {
            maxScore += scoreBonus * MatchScoreRecord.MATCH_BONUS_MULTIPLIER;
        }
        return Mathf.RoundToInt(maxScore);
    }
}
