/*
 * Applies audible cards during a multiplayer turn by writing Photon room properties and reacting
 * to them on every client. TriggerAudible writes the card name plus one effect property; defender
 * cards instead select matching registered defenders, and the OnDefenderSelected handler writes a
 * per-view-ID key. OnCustomRoomPropertiesChanged lowers aim accuracy or speed, changes the wind,
 * buffs the goalie and plays visuals. Once the turn owner's client has applied an effect it writes
 * a handshake property, and a client that is not on turn then consumes its triggered audible. Init
 * subscribes the listeners, DeInit removes them and resets state, and Awake publishes the last
 * awakened instance through Instance.
 */
using SelneRa;
using TalmeVia.GamePlay.AimControlSystem;
using TalmeVia.GamePlay.ViewObserver;
using SelneRa.Networking;
using SelneRa.SoccerHeroes.Gameplay.Ball;
using SelneRa.Gameplay;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudibleManager : Photon.PunBehaviour
{
    /// <summary>
    /// Static, so subscribers are shared by every instance; ConsumeAudible raises it with the
    /// triggered type, and only when that type is non-null.
    /// </summary>
    public static Action<AudibleType> OnAudibleConsumed = null;

    /// <summary>
    /// Raised on the turn client with the type parsed from the CURRENT_AUDIBLE property, and on a
    /// client not on turn with pTriggeredAudible after the handshake arrives.
    /// </summary>
    public event Action<AudibleType?> OnAudibleCardSelected;

    #region Constants

    public const int MAX_AUDIBLES_PER_ROUND = 2;

    /// <summary>
    /// Room property keys seen by all clients; each is written here and read back in
    /// OnCustomRoomPropertiesChanged, so changing a value changes what remote clients recognise.
    /// </summary>
    const string ACCURACY_CHANGED = "Accuracy_Changed";
    const string SPEED_CHANGED = "Speed_Changed";
    const string REVERSE_WIND = "Reverse_Wind";
    const string INCREASE_WIND = "Increase_Wind";
    const string BUFF_GOALIE_SPEED = "Buff_Goalie_Speed";
    const string AUDIBLE_CONSUMED_HANDSHAKE = "Audible_Consumed_Handshake";
    /// <summary>
    /// Used as a prefix: the defender's view ID is appended, so each selected defender gets its own
    /// key, matched later with Contains.
    /// </summary>
    const string DEFENDER_CHOSEN = "DefenderChosen_Key_";
    const string CURRENT_AUDIBLE = "CurrentAudibleKey";

    const float DEFAULT_AUDIBLE_PROBABILITY = 10f;
    #endregion


    //values for testing purpose only. In release we will have to rely on database to get all these values
    float mWindForce = 0;
    /// <summary>
    /// Sent as BUFF_GOALIE_SPEED and divided by 100 on receipt, so 10 adds 0.1 to the goalie
    /// animator speed.
    /// </summary>
    const float mGoalieReactiveBuff = 10;
    const int mGoalieDifficultyIncrementBuff = 3;
    /// <summary>
    /// Percent of accuracy removed: 40 scales accuracy by 0.6, so an accuracy of 80 becomes 48.
    /// </summary>
    float mAccuracyToDecrease = 40f;
    /// <summary>
    /// Percent of speed removed: with 80, a base speed of 50 becomes (50 - 40) / 100 = 0.1 on the
    /// aim control.
    /// </summary>
    float mSpeedToDecrease = 80f;
    /// <summary>
    /// Percent added to the current wind in StrongerWind.
    /// </summary>
    float mWindForceToIncrease = 60f;

    /// <summary>
    /// Set when this client applied an effect on its turn; cleared once the handshake property is
    /// written.
    /// </summary>
    bool mAudibleTriggred;
    /// <summary>
    /// Null for silent triggers, which keeps ConsumeAudible from recording or raising anything.
    /// </summary>
    AudibleType? mTriggeredAudible;
    /// <summary>
    /// Remembers Rain and DeflateBall, each at most once, so HandleNewBallSelected can reapply
    /// their penalty to a newly chosen ball.
    /// </summary>
    List<AudibleType> mAudiblesSelected = new List<AudibleType>();
    /// <summary>
    /// Defenders reported by ScenarioLogic, without duplicates; ActivateDefender and the
    /// defender-key scan search this list.
    /// </summary>
    List<Defender> mDefenders = new List<Defender>();
    /// <summary>
    /// Empty until a Rain or DeflateBall effect is applied, and HandleNewBallSelected does nothing
    /// while it is empty.
    /// </summary>
    string mCurrentBallId = string.Empty;


    public AudibleType? pTriggeredAudible { get { return mTriggeredAudible; } }

    #region SerializedFields
    [SerializeField]
    ScenarioLogic mScenarioLogic;
    [SerializeField]
    AudibleVisuals mVisuals;

    #endregion

    [Serializable]
    public enum AudibleType
    {
        Approach = 0,
        Guard,
        Wall,
        Runner,
        Goalie,
        ReverseWind,
        StrongerWind,
        Rain,
        DeflateBall,

    }

    public static AudibleManager Instance;

    #region Public Methods

    /// <summary>
    /// The effect property is written even when silent; silent only leaves mTriggeredAudible null,
    /// so nothing is recorded or consumed for this card.
    /// </summary>
    public void TriggerAudible(AudibleType audibleType, bool silent = false)
    {
        if (silent)
        {
            mTriggeredAudible = null;
        }
        else
        {
            mTriggeredAudible = audibleType;
        }

        CGMultiplayerManager.SetRoomProperty(CURRENT_AUDIBLE, audibleType.ToString());

        switch (audibleType)
        {
            case AudibleType.Rain:
                CGMultiplayerManager.SetRoomProperty(ACCURACY_CHANGED, mAccuracyToDecrease);
                break;
            case AudibleType.DeflateBall:
                CGMultiplayerManager.SetRoomProperty(SPEED_CHANGED, mSpeedToDecrease);
                break;
            case AudibleType.ReverseWind:
                // Only the key's presence matters; receivers ignore the 0 and flip the wind angle
                // by 180 degrees.
                CGMultiplayerManager.SetRoomProperty(REVERSE_WIND, 0);
                break;
            case AudibleType.StrongerWind:
                // Unlike the other effects, the target force is computed here and sent as an
                // absolute value.
                this.StrongerWind();
                break;
            case AudibleType.Approach:
                // Defender cards write no effect property and call ConsumeAudible straight away
                // inside ActivateDefender, instead of waiting for the handshake.
                this.ActivateDefender(ObstacleType.ApproachDefender);
                break;
            case AudibleType.Wall:
                this.ActivateDefender(ObstacleType.WallDefender);
                break;
            case AudibleType.Guard:
                this.ActivateDefender(ObstacleType.StationaryDefender);
                break;
            case AudibleType.Runner:
                this.ActivateDefender(ObstacleType.StrafingDefender);
                break;
            case AudibleType.Goalie:
                CGMultiplayerManager.SetRoomProperty(BUFF_GOALIE_SPEED, mGoalieReactiveBuff);
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Pair with DeInit; each Init call adds the handlers again, so calling it twice runs them
    /// twice. With no local player, ball changes are not tracked.
    /// </summary>
    public void Init()
    {
        KOTournamentPlayer player = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
        if (player != null)
        {
            player.OnNewBallSelect += HandleNewBallSelected;
        }
        CGMultiplayerManager.AddCustomRoomPropertiesUpdatedListener(OnCustomRoomPropertiesChanged);
        Defender.OnDefenderSelected += OnDefenderSelected;
        mScenarioLogic.OnDefenderReady += OnDefendersReady;
    }

    public void DeInit()
    {
        KOTournamentPlayer player = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
        if (player != null)
        {
            player.OnNewBallSelect -= HandleNewBallSelected;
        }
        CGMultiplayerManager.RemoveCustomRoomPropertiesUpdatedListener(OnCustomRoomPropertiesChanged);
        Defender.OnDefenderSelected -= OnDefenderSelected;
        mScenarioLogic.OnDefenderReady -= OnDefendersReady;
        // Reset also calls mVisuals.DeInit, so visuals are torn down along with the round state.
        Reset();
    }

    /// <summary>
    /// Clears the triggered card, the pending handshake flag, remembered penalties and registered
    /// defenders, so no penalty is reapplied on a later ball change.
    /// </summary>
    public void Reset()
    {
        mCurrentBallId = string.Empty;
        mTriggeredAudible = null;
        mAudibleTriggred = false;
        mAudiblesSelected.Clear();
        mDefenders.Clear();
        mVisuals.DeInit();

    }

    /// <summary>
    /// Builds a new list on each call, so callers may modify it.
    /// </summary>
    public List<BRADADEX.Webservice.AudibleCardsProbability> GetCurrentAudibleElements()
    {
        return ImplGetCurrentAudibleElements();
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Whichever instance wakes last becomes Instance.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    void OnDefendersReady(Defender defender)
    {
        if (!mDefenders.Contains(defender))
        {
            mDefenders.Add(defender);
        }
    }

    /// <summary>
    /// The key carries the view ID, so two selected defenders give two keys; view 1001 writes key
    /// DEFENDER_CHOSEN plus "1001" with value 1001.
    /// </summary>
    void OnDefenderSelected(Defender defender)
    {
        if (defender != null && defender._PlayerModel != null)
        {
            int viewID = defender._PlayerModel.GetComponent<PhotonView>().viewID;
            CGMultiplayerManager.SetRoomProperty(DEFENDER_CHOSEN + viewID, viewID);
        }

    }

    /// <summary>
    /// Example: 5 m/s is 11.18 mph, plus 60% gives 17.90 mph; 20 m/s gives 71.58 mph, clamped to
    /// 36. The REVERSE_WIND handler also passes force in this mph scale.
    /// </summary>
    void StrongerWind()
    {
        // Conversion explanation: 1 m/s = 2.23694 mph
        // increaseWindForceBy60 = 60% wind increase in mph
        mWindForce = WindManager.Instance.pWindForce * 2.23694f + WindManager.Instance.pWindForce * 2.23694f * mWindForceToIncrease / 100;
        mWindForce = Mathf.Clamp(mWindForce, 0f, 36f); // Increased wind could go no higher than 36 mph
        CGMultiplayerManager.SetRoomProperty(INCREASE_WIND, mWindForce);
    }

    /// <summary>
    /// Acts only after a penalty has been applied and the chosen ball differs from the recorded
    /// one; it then reapplies the penalties using local values, not the room values.
    /// </summary>
    void HandleNewBallSelected(KOTournamentPlayer player)
    {
        if (mCurrentBallId != string.Empty && mCurrentBallId != BallSystemManager.pCurrentBall._id)
        {
            mCurrentBallId = BallSystemManager.pCurrentBall._id;
            var baseSpeed = BallSystemManager.pCurrentBall.levels[BallSystemManager.pCurrentBallLevel].speed;
            for (int i = 0; i < mAudiblesSelected.Count; i++)
            {
                if (mAudiblesSelected[i] == AudibleType.DeflateBall)
                {
                    // Same formula as the SPEED_CHANGED handler: base 50 with 80% removed gives
                    // 0.1.
                    AimControlManager.OnSpeedValueChanged((baseSpeed - baseSpeed * mSpeedToDecrease / 100) / 100);
                }
                else if (mAudiblesSelected[i] == AudibleType.Rain)
                {
                    // Accuracy 80 with 40% removed gives 48, clamped to the range 0 to 100.
                    AimControlManager.OnAccuracySliderValueChange(Mathf.Clamp(AimControlManager.pCurrentBall.levels[BallSystemManager.pCurrentBallLevel].accuracy * (100 - mAccuracyToDecrease) / 100, 0, 100));
                }
            }
        }
    }

    /// <summary>
    /// Every registered defender of the requested type is selected; if none match, the audible is
    /// still consumed.
    /// </summary>
    void ActivateDefender(ObstacleType defenderType)
    {
        for (int i = 0; i < mDefenders.Count; i++)
        {
            if (mDefenders[i].pObstacleData.type == defenderType)
            {
                mDefenders[i].TriggerOnSelectDefenderEvent();
            }
        }
        ConsumeAudible();
    }

    /// <summary>
    /// Does nothing when mTriggeredAudible is null, whether from a silent trigger or after Reset.
    /// </summary>
    void ConsumeAudible()
    {
        if (mTriggeredAudible.HasValue)
        {
            CGMatchEvents.RecordAudiblesChosenEvent(mTriggeredAudible.Value.ToString());

            if (OnAudibleConsumed != null)
            {
                OnAudibleConsumed(mTriggeredAudible.Value);
            }
        }
    }

    /// <summary>
    /// Starts from the scenario's card list; the wind, defender and goalie checks only assert that
    /// the cards exist and never change the result. Without a StageManager or scenario data the
    /// list stays empty.
    /// </summary>
    List<BRADADEX.Webservice.AudibleCardsProbability> ImplGetCurrentAudibleElements()
    {
        // Reset audible data
        List<BRADADEX.Webservice.AudibleCardsProbability> retval = new List<BRADADEX.Webservice.AudibleCardsProbability>();
        
        if (StageManager.Instance != null)
        {
            var scenarioData = StageManager.Instance.GetScenarioData();
            if (scenarioData != null)
            {
                // Copying into retval lets the tutorial filter remove cards without touching the
                // scenario's own list.
                retval.AddRange(scenarioData._CardValues);

                if (scenarioData._WindForce > 0)
                {
                    var strongerWindCard = scenarioData._CardValues.Find(c => c.CardType == AudibleType.StrongerWind);
                    CGDebug.Assert(strongerWindCard != null, "stronger wind CardValue missing for the Scenario Data, make sure this is updated");

                    var reverseWindCard = scenarioData._CardValues.Find(c => c.CardType == AudibleType.ReverseWind);
                    CGDebug.Assert(reverseWindCard != null, "Reverse wind CardValue missing for the Scenario Data, make sure this is updated");
                }

                this.CheckForCurrentDefenderAudibles(scenarioData, retval);

                if (scenarioData.goalieDifficulty > 0)
                {
                    var goalieCard = scenarioData._CardValues.Find(c => c.CardType == AudibleType.Goalie);
                    CGDebug.Assert(goalieCard != null, "Goalie CardValue missing for the Scenario Data, make sure this is updated");
                }
            }
        }

        // Until Tutorial_Explore is complete, Approach, Wall and DeflateBall are hidden;
        // List.Remove takes out only the first match, so a duplicate card would remain.
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
        {
            var approachCard = retval.Find(c => c.CardType == AudibleType.Approach);
            if (approachCard != null)
            {
                retval.Remove(approachCard);
            }

            var wallCard = retval.Find(c => c.CardType == AudibleType.Wall);
            if (wallCard != null)
            {
                retval.Remove(wallCard);
            }

            var deflateCard = retval.Find(c => c.CardType == AudibleType.DeflateBall);
            if (deflateCard != null)
            {
                retval.Remove(deflateCard);
            }
        }

        return retval;
    }

    /// <summary>
    /// Only validates: for each obstacle type it asserts the matching card exists, and it adds
    /// nothing to currentElements.
    /// </summary>
    void CheckForCurrentDefenderAudibles(ScenarioData data, List<BRADADEX.Webservice.AudibleCardsProbability> currentElements)
    {
        if (data.obstacles != null && data.obstacles.Count > 0)
        {
            for (int i = 0; i < data.obstacles.Count; i++)
            {
                switch (data.obstacles[i].type)
                {
                    case ObstacleType.StationaryDefender:

                        var guardDefenderCard = data._CardValues.Find(c => c.CardType == AudibleType.Guard);
                        CGDebug.Assert(guardDefenderCard != null, "Guard defender CardValue missing for the Scenario Data, make sure this is updated");
                        break;

                    case ObstacleType.StrafingDefender:
                        var runnerDefenderCard = data._CardValues.Find(c => c.CardType == AudibleType.Runner);
                        CGDebug.Assert(runnerDefenderCard != null, "Runner defender CardValue missing for the Scenario Data, make sure this is updated");
                        break;

                    case ObstacleType.WallDefender:
                        var wallDefenderCard = data._CardValues.Find(c => c.CardType == AudibleType.Wall);
                        CGDebug.Assert(wallDefenderCard != null, "Wall defender CardValue missing for the Scenario Data, make sure this is updated");
                        break;

                    case ObstacleType.ApproachDefender:
                        var approachDefenderCard = data._CardValues.Find(c => c.CardType == AudibleType.Approach);
                        CGDebug.Assert(approachDefenderCard != null, "Approach defender CardValue missing for the Scenario Data, make sure this is updated");
                        break;
                }
            }
        }
    }

    void OnCustomRoomPropertiesChanged(Dictionary<string, object> propertiesThatChanged)
    {
        // A bot on turn counts as this client's turn, so in bot matches the local client also
        // applies effects as turn owner.
        Player p = PlayerManager.GetLocalPlayer<Player>();
        Player m = PlayerManager.GetPlayersAs<Player>().Find(e => e.IsBot);
        // Everything in this block needs a local player and a current ball; goalie particles and
        // the handshake check below run outside it.
        if (p != null && AimControlManager.pCurrentBall != null)
        {
            bool isTurn = p.pIsCurrentTurn || (m != null && m.pIsCurrentTurn);
            if (isTurn)
            {
                if (propertiesThatChanged.ContainsKey(ACCURACY_CHANGED))
                {
                    if (!mAudiblesSelected.Contains(AudibleType.Rain))
                    {
                        mAudiblesSelected.Add(AudibleType.Rain);
                    }
                    mCurrentBallId = BallSystemManager.pCurrentBall._id;
                    // Uses the percentage received from the room rather than the local field, so
                    // the sender's value decides the penalty.
                    AimControlManager.OnAccuracySliderValueChange(
                        Mathf.Clamp(BallSystemManager.pCurrentBall.levels[BallSystemManager.pCurrentBallLevel].accuracy *
                        (100 - (float)propertiesThatChanged[ACCURACY_CHANGED]) / 100, 0, 100));
                    mAudibleTriggred = true;
                }
                if (propertiesThatChanged.ContainsKey(SPEED_CHANGED))
                {
                    float baseSpeed = BallSystemManager.pCurrentBall.levels[BallSystemManager.pCurrentBallLevel].speed;
                    mCurrentBallId = BallSystemManager.pCurrentBall._id;
                    if (!mAudiblesSelected.Contains(AudibleType.DeflateBall))
                    {
                        mAudiblesSelected.Add(AudibleType.DeflateBall);
                    }
                    AimControlManager.OnSpeedValueChanged((baseSpeed - baseSpeed * (float)propertiesThatChanged[SPEED_CHANGED] / 100) / 100);
                    mAudibleTriggred = true;
                }
                if (propertiesThatChanged.ContainsKey(BUFF_GOALIE_SPEED) && mScenarioLogic != null && mScenarioLogic.goalieController != null && mScenarioLogic.goalieController.animator != null)
                {
                    // Animator speed rises by the sent value divided by 100, and difficulty rises
                    // by a fixed 3 levels each time the key arrives.
                    mScenarioLogic.goalieController.animator.speed += (float)propertiesThatChanged[BUFF_GOALIE_SPEED] / 100;
                    mScenarioLogic.goalieController.SetGoalieDifficulty(mScenarioLogic.goalieController.pCurrentDifficulty + 3);
                    mAudibleTriggred = true;
                }
                // Any exception while scanning defender keys, such as a failed cast or a missing
                // observer, is caught and ignored, so the checks below still run.
                try
                {
                    string[] keysToCheck = new string[propertiesThatChanged.Keys.Count];
                    propertiesThatChanged.Keys.CopyTo(keysToCheck, 0);
                    if (keysToCheck != null)
                    {
                        for (int i = 0; i < keysToCheck.Length; i++)
                        {
                            if (keysToCheck[i].Contains(DEFENDER_CHOSEN))
                            {
                                // The view ID is read from the value; the key is only used to
                                // recognise a defender selection.
                                int viewId = (int)propertiesThatChanged[keysToCheck[i]];
                                Defender d = mDefenders.Find(defender => defender.pPhotonView.viewID == viewId);
                                if (d)
                                {
                                    PhotonView pPhotonView = d.pPhotonView;
                                    if (pPhotonView)
                                    {
                                        pPhotonView.transform.parent.GetComponent<BradadexDefenderObserver>().OnOpponentMadeMove();
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Runs on every client regardless of turn; the angle is flipped modulo 360, so 270
            // becomes 90.
            if ((propertiesThatChanged.ContainsKey(REVERSE_WIND)))
            {
                WindManager.Instance.SetWindDirectionAndForce(
                    WindManager.Instance.pWindForce * 2.23694f,
                    (WindManager.Instance.pLastWindAngle + 180) % 360,
                    WindManager.Instance.pMainCam);
                if (isTurn)
                {
                    mAudibleTriggred = true;
                }
            }

            if ((propertiesThatChanged.ContainsKey(INCREASE_WIND)))
            {
                // The received value is already the final mph force, so it replaces the wind force
                // and keeps the current angle.
                WindManager.Instance.SetWindDirectionAndForce(
                   (float)propertiesThatChanged[INCREASE_WIND],
                   WindManager.Instance.pLastWindAngle,
                   WindManager.Instance.pMainCam);
                if (isTurn)
                {
                    mAudibleTriggred = true;
                }
            }

            // Rain and wind visuals play on every client, not only the turn owner's.
            if (propertiesThatChanged.ContainsKey(ACCURACY_CHANGED))
            {
                if (mVisuals != null)
                {
                    mVisuals.RainVisuals();
                }
                else
                {
                    CGDebug.LogException("AudibleVisuals reference is null/missing", CGDebug.Priority.High);
                }
            }

            if (propertiesThatChanged.ContainsKey(SPEED_CHANGED) && mVisuals != null)
            {
                mVisuals.OnDeflateActivated(mScenarioLogic.player.ghostBall.transform);
            }

            if (propertiesThatChanged.ContainsKey(INCREASE_WIND))
            {
                if (mVisuals != null)
                {
                    mVisuals.StrongWindVisuals();
                }
                else
                {
                    CGDebug.LogException("AudibleVisuals reference is null/missing", CGDebug.Priority.High);
                }
            }

            // At most one handshake per batch of changes; defender-key changes alone do not set
            // mAudibleTriggred and so send none.
            if (isTurn && mAudibleTriggred)
            {
                CGMultiplayerManager.SetRoomProperty(AUDIBLE_CONSUMED_HANDSHAKE, true);
                mAudibleTriggred = false;
            }

            if (isTurn)
            {
                if (propertiesThatChanged.ContainsKey(CURRENT_AUDIBLE))
                {
                    if (OnAudibleCardSelected != null)
                    {
                        // The property holds the enum name written by TriggerAudible, which
                        // Enum.Parse turns back into the type.
                        OnAudibleCardSelected((AudibleType)Enum.Parse(typeof(AudibleType),(string)propertiesThatChanged[CURRENT_AUDIBLE]));
                    }
                }
            }
        }

        // Runs for every client, including when there is no local player.
        if (propertiesThatChanged.ContainsKey(BUFF_GOALIE_SPEED) && mScenarioLogic.goalieController.goalieBody.selectionParticles != null)
        {
            mScenarioLogic.goalieController.goalieBody.selectionParticles.Play();
        }
        // ConsumeAudible and the event only act where TriggerAudible set mTriggeredAudible, so the
        // card is completed on the client that played it after the turn owner has applied the
        // effect.
        if (p != null && !p.pIsCurrentTurn)
        {
            if (propertiesThatChanged.ContainsKey(AUDIBLE_CONSUMED_HANDSHAKE))
            {
                ConsumeAudible();
                if (OnAudibleCardSelected != null)
                {
                    if (pTriggeredAudible.HasValue)
                    {
                        OnAudibleCardSelected(pTriggeredAudible);
                    }
                }
            }
        }
    }
    #endregion
}
