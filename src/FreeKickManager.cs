using System;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;

/// <summary>
/// The free-kick mini game: a short match of its scenarios with collectibles whose rewards are
/// kept, free once per cooldown and for the retry cost in between (paid in the mini game pop-up).
/// While the cooldown runs the listeners get the seconds left every frame and the mini game is
/// reported active (on cooldown) every frame. The match leaves its start and its end to this manager: the first
/// scenario starts once the stage is loaded, each scenario places its collectibles, and at the
/// end the rewards collected are paid and the map shown again.
/// </summary>
public class FreeKickManager : Singleton<FreeKickManager>
{
    /// <summary>
    /// Set while the free kick is played from the mini game pop-up.
    /// </summary>
    public static bool pIsMiniGame = false;

    public event Action<bool> OnActivateFreeKick;
    public event Action<bool> OnActivateMiniGame;
    public event Action<double> onFreeKickTimerUpdate;
    public event Action<double> onMiniGameTimerUpdate;

    public int _RetryCost = 10;
    public int _MaximumReward = 1000;
    public float _CooldownMinutes = 240f;

    /// <summary>
    /// The match the free kick is played on.
    /// </summary>
    public MatchLogic _MatchLogic;

    /// <summary>
    /// The free kick's scenarios, each with the collectibles it places.
    /// </summary>
    public List<ScenarioData> _Scenarios = new List<ScenarioData>();

    /// <summary>
    /// The run was not paid for (off cooldown, or paid with a video).
    /// </summary>
    [NonSerialized]
    public bool pPlayingForFree;

    private DateTime mNextFreeTime = DateTime.MinValue;
    private bool mOnCooldown;

    void Awake()
    {
        RegisterSingleton(this);
        ScenarioLogic.OnScenarioStart += HandleOnScenarioStart;
        MatchLogic.OnMatchEnded += HandleOnMatchEnded;
    }

    void OnDestroy()
    {
        ScenarioLogic.OnScenarioStart -= HandleOnScenarioStart;
        MatchLogic.OnMatchEnded -= HandleOnMatchEnded;
    }

    public int GetRetryCost()
    {
        return _RetryCost;
    }

    public int GetMaximumReward()
    {
        return _MaximumReward;
    }

    /// <summary>
    /// Sets up a free-kick match on the current stage and starts it; a free run starts the
    /// cooldown.
    /// </summary>
    public void InitializeFreeKick(bool inFromMiniGame = false)
    {
        if (inFromMiniGame)
            pIsMiniGame = true;

        StageManager.CurrentMatchType = MatchData.Type.FREEKICK;

        MatchData matchData = ScriptableObject.CreateInstance<MatchData>();
        matchData.stage = StageManager.currentStage;
        matchData.stageModel = matchData.stage.ToString().ToLower() + "/" + matchData.stage.ToString();
        matchData.type = MatchData.Type.FREEKICK;
        matchData.id = -1;
        matchData.scenarios = new List<ScenarioData>(_Scenarios);
        StageManager.SetCustomMatchData(matchData);

        if (!mOnCooldown || pPlayingForFree)
            StartCooldown();

        MatchLogic.StageLoaded -= HandleStageLoaded;
        MatchLogic.StageLoaded += HandleStageLoaded;
        if (BullyFSM.pInstance != null)
            BullyFSM.pInstance.ChangeState(States.SinglePlayer);
    }

    /// <summary>
    /// MatchLogic starts no first scenario for a free kick: it starts here, as after a cutscene.
    /// </summary>
    void HandleStageLoaded()
    {
        MatchLogic.StageLoaded -= HandleStageLoaded;
        if (StageManager.CurrentMatchType == MatchData.Type.FREEKICK)
            _MatchLogic.OnCutsceneFinished();
    }

    void HandleOnScenarioStart(string inName, bool inClimaxShot)
    {
        if (StageManager.CurrentMatchType == MatchData.Type.FREEKICK)
            _MatchLogic.scenarioLogic.SetCollectiblesForFreeKick();
    }

    /// <summary>
    /// The run is over: the rewards collected are paid as the results panel pays its rewards (cash
    /// as hard currency, the others as soft currency), and the map is shown again.
    /// </summary>
    void HandleOnMatchEnded()
    {
        if (StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
            return;

        foreach (ItemListData item in StageManager.matchStateData.itemsReceived)
        {
            if (item.itemType == ItemListType.CASH)
                UserData.pInstance.AddHardCurrency(item.quantity);
            else
                UserData.pInstance.AddSoftCurrency(item.quantity);
        }
        StageManager.matchStateData.itemsReceived.Clear();
        pIsMiniGame = false;

        if (BullyFSM.pInstance != null)
            BullyFSM.pInstance.ChangeState(States.CareerMap);
    }

    /// <summary>
    /// A collectible hit in the free kick: its rewards go to the match's received items.
    /// </summary>
    public void ItemCollected(CollectibleData inData)
    {
        if (inData == null || inData._Rewards == null || StageManager.Instance == null || StageManager.matchStateData == null)
            return;

        foreach (CollectibleRewards reward in inData._Rewards)
        {
            int quantity;
            if (reward != null && int.TryParse(reward.reward, out quantity))
            {
                StageManager.matchStateData.itemsReceived.Add(new ItemListData(reward.rewardType, quantity));
            }
        }
    }

    /// <summary>
    /// A rewarded video watched to the end pays for the run.
    /// </summary>
    public void VideoAdStateHandler(object inSender, AdState inState)
    {
        if (inState == AdState.AdCloseFinish)
        {
            pPlayingForFree = true;
        }
    }

    void StartCooldown()
    {
        mNextFreeTime = ServerTime.pCurrentTime.AddMinutes(_CooldownMinutes);
        SetCooldown(true);
    }

    void SetCooldown(bool inOnCooldown)
    {
        mOnCooldown = inOnCooldown;
        if (OnActivateFreeKick != null)
            OnActivateFreeKick(inOnCooldown);
        if (OnActivateMiniGame != null)
            OnActivateMiniGame(inOnCooldown);
    }

    void Update()
    {
        if (!mOnCooldown)
            return;

        double secondsLeft = (mNextFreeTime - ServerTime.pCurrentTime).TotalSeconds;
        if (secondsLeft <= 0)
        {
            SetCooldown(false);
            secondsLeft = 0;
        }
        else if (OnActivateMiniGame != null)
        {
            // A mini game pop-up made during the cooldown starts as if off it: each frame tells it.
            OnActivateMiniGame(true);
        }

        if (onFreeKickTimerUpdate != null)
            onFreeKickTimerUpdate(secondsLeft);
        if (onMiniGameTimerUpdate != null)
            onMiniGameTimerUpdate(secondsLeft);
    }
}
