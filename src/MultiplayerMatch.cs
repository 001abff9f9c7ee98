/*
 * Describes a multiplayer match as a stage number plus an array of match/scenario ID pairs, then
 * turns that description into a playable MatchData. A MultiplayerMatch holds one current
 * description. It is built by GenerateRandomMatchData or GenerateRandomTurnbasedMatch from
 * ScenarioManager, or replaced by SetMatchData. GetMatchDataToSetup then resolves each pair,
 * registers the result with StageManager and starts the match audio. Call Init first so the
 * returned MatchData carries the right type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SelneRa;
using BRADADEX.WebService;

#region Multiplayer Match Data
[Serializable]
public class MatchScenarioData {
    public int MatchID;
    public int ScenarioID;

    public MatchScenarioData () {
        MatchID = 0;
        ScenarioID = 0;
    }
}

[Serializable]
public class MultiplayerMatchData {
    public int _Stage;
    /// <summary>
    /// Starts as an empty array rather than null, so a fresh instance yields zero scenarios when
    /// looped over.
    /// </summary>
    public MatchScenarioData[] _Scenarios = new MatchScenarioData[0];
}
#endregion

public class MultiplayerMatch {
    private MatchData.Type mMatchType;

    /// <summary>
    /// Created up front so GetMatchDataToSetup has a stage and scenario array to read before
    /// anything is generated.
    /// </summary>
    private MultiplayerMatchData mMatchGenerated = new MultiplayerMatchData ();

    public void Init (MatchData.Type type) {
        mMatchType = type;
    }

    public void SetMatchData (MultiplayerMatchData matchData) {
        mMatchGenerated = matchData;
    }

    public MultiplayerMatchData GenerateRandomMatchData (int stageId) {
        mMatchGenerated = new MultiplayerMatchData ();
        mMatchGenerated._Stage = stageId;
        mMatchGenerated._Scenarios = ScenarioManager.pInstance.GetRandomScenarios ((Stage)stageId).ToArray ();
        return mMatchGenerated;
    }

    public MultiplayerMatchData GenerateRandomTurnbasedMatch (int stageId) {
        mMatchGenerated = new MultiplayerMatchData ();
        mMatchGenerated._Stage = stageId;

        List<MatchScenarioData> matchScenarios = ScenarioManager.pInstance.GetRandomScenarios ((Stage)stageId);

        // Number of extra hard scenarios added after the regular ones. The value 2 survives only
        // when the catalog or key is missing. If the key exists but its attribute doesn't parse,
        // TryParse sets timesToAdd to 0. An attribute of "3" gives three extra.
        int timesToAdd = 2;
        if (GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.common != null &&
            GSConfiguration.mCatalog.common.ContainsKey ("PvpExtraTurnsOnTie")) {

            if (!int.TryParse (GSConfiguration.mCatalog.common["PvpExtraTurnsOnTie"].attribute,
                               out timesToAdd)) {
            }
        }

        matchScenarios.AddRange (ScenarioManager.pInstance.GetRandomHardScenariosWithOccurances ((Stage)stageId,
                                 timesToAdd));

        mMatchGenerated._Scenarios = matchScenarios.ToArray ();

        return mMatchGenerated;
    }

    public MatchData GetMatchDataToSetup () {
        MatchData matchData = ScriptableObject.CreateInstance<MatchData>();

        matchData.stage = (Stage)mMatchGenerated._Stage;
        // Lower-case folder path followed by the stage name; a stage named Arena would give
        // "arena/Arena".
        matchData.stageModel = matchData.stage.ToString().ToLower () + "/" + matchData.stage.ToString ();


        matchData.scenarios = new List<ScenarioData>();
        StageManager.currentStage = matchData.stage;

        if (mMatchGenerated != null) {
            // Checked in order. Until the first tutorial is complete its bot scenarios are used,
            // then the ability scenarios until the second is complete. Only after both does the
            // generated list apply.
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete ("observer_shot2-2")) {
                matchData.scenarios = TutorialMatchManager.Instance._BotTutorialData.scenarios;
            } else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete ("Tutorial_Explore")) {
                matchData.scenarios = TutorialMatchManager.Instance._AbilityTutorialData.scenarios;
            } else {
                for (int i = 0; i < mMatchGenerated._Scenarios.Length; i++) {
                    MatchScenarioData matchScenario = mMatchGenerated._Scenarios[i];

                    ScenarioData scenarioData = null;

                    // Each pair is resolved on its own. One that throws is logged with its IDs and
                    // skipped, and a null result is dropped, so the list can end up shorter than
                    // the generated array.
                    try {
                        scenarioData = ScenarioManager.pInstance.GetScenarioData (matchScenario, matchData.stage);

                        if (scenarioData != null) {
                            matchData.scenarios.Add (scenarioData);
                        }
                    } catch (Exception e) {
                        Debug.LogError (e.Message + ": MatchID :" + matchScenario.MatchID + ": ScenarioID :" + matchScenario.ScenarioID);
                    }
                }
            }
        }

        matchData.scoreBonus = 0;
        matchData.id = -1;
        matchData.type = mMatchType;

        // Registration, voice line, whistle and music stop happen on every call, so calling this
        // twice repeats them.
        StageManager.SetCustomMatchData (matchData);

        AudioController.PlayVO (
            new string[] { "Lets-Do-This", "May-The-Games-Begin" },
            40, "VO", false, 1f, 1f);
        AudioController.PlaySFX ("Whistle");

        AudioGameplayController.pInstance.StopBackgroundMusic();

        return matchData;
    }

    public MultiplayerMatchData GetGeneratedMatchData () {
        return mMatchGenerated;
    }
}
