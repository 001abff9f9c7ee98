/*
 * Serves multiplayer bot tuning values from a configuration asset that is loaded once through the
 * resource manager. Callers reach the one shared instance through pInstance and call Init to start
 * an asynchronous load. pIsReady becomes true only after the load callback has stored a
 * configuration of the expected type. Every getter reads that stored configuration. Before it
 * arrives, or when the wanted entry is missing, most getters return a fixed default, a
 * config-store value, or null. The medal lookups choose a tier entry by medal range, and the mode
 * lookups then narrow that tier to a mode and a tournament stage.
 */
using System;
using SelneRa;
using UnityEngine;
using UnityEngine.SceneManagement;

#region BOT Manager
/// <summary>
/// This class has method which retrieve bot configurations data for multiplayer.
/// please access via <see cref="MultiplayerBotManager.pInstance"/>
/// </summary>
public class MultiplayerBotManager
{
    /// <summary>
    /// Instance of the bot manager
    /// </summary>
    private static MultiplayerBotManager mInstance;

    /// <summary>
    /// This class contains the configs for the multiplayer bots
    /// </summary>
    private MultiplayerBotConfiguration mBotConfiguration;

    /// <summary>
    /// The instance is created on first access, and every later access returns that same object.
    /// </summary>
    public static MultiplayerBotManager pInstance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new MultiplayerBotManager();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// This is static so callers can check readiness without creating the instance. It stays false
    /// until Init's load callback has stored a configuration.
    /// </summary>
    public static bool pIsReady
    {
        get
        {
            if (mInstance != null)
            {
                return mInstance.mBotConfiguration != null;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Loads the bot configuration
    /// </summary>
    public void Init()
    {
        // The load finishes later through OnConfigurationLoadEvent, so getters called before then
        // take their fallback paths.
        ResourceManager.Load("multiplayerbots/MultiplayerBotConfiguration",
                             OnConfigurationLoadEvent,
                             ResourceManager.ResourceType.Object,
                             null,
                             true,
                             false);
    }

    public void DeInit()
    {
    }

    private void OnConfigurationLoadEvent(SelneRa.ResourceEvent inEvent, string inPath, System.Object inObject, System.Object inUserdata)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            // The `as` cast yields null if the loaded object is of another type, which leaves the
            // manager not ready.
            mBotConfiguration = inObject as MultiplayerBotConfiguration;
        }
        else if (inEvent == ResourceEvent.FAILED)
        {
            Debug.LogError("Failed to load the setting" + inPath);
        }
    }

    public int GetMinMedalOfBot()
    {
        if (mBotConfiguration == null)
        {
            Debug.LogError("Bot configuration is not found");
            return 0;
        }

        if (mBotConfiguration._BotConfiguration.Count == 0)
        {
            Debug.LogError("Bot configuration count is zero");
            return 0;
        }

        // The first entry's minimum is taken as the lowest bot medal count overall, so this relies
        // on the tier list being ordered by ascending medals.
        return mBotConfiguration._BotConfiguration[0]._Medals._Min;
    }

    public int GetMaxMedalOfBot()
    {
        if (mBotConfiguration == null)
        {
            Debug.LogError("Bot configuration is not found");
            return 0;
        }

        if (mBotConfiguration._BotConfiguration.Count == 0)
        {
            Debug.LogError("Bot configuration count is zero");
            return 0;
        }

        // The last entry's maximum is taken as the highest medal count, which again relies on
        // ascending order.
        return mBotConfiguration._BotConfiguration[mBotConfiguration._BotConfiguration.Count - 1]._Medals._Max;
    }

    public MultiplayerXPLevelBotConfiguration GetBotConfigForMedal(int botMedals)
    {
        if (mBotConfiguration == null)
        {
            Debug.LogError("Bot configuration is not found");
            return null;
        }

        MultiplayerXPLevelBotConfiguration botConfig = null;
        // botConfig is overwritten on every pass and the loop breaks on the first range that
        // contains botMedals. If no range matches, the last entry is returned, and null is
        // returned only when the list is empty. Example: with tiers 0–10 and 11–20, medals 15 give
        // the second tier, and medals 25 also give the second tier.
        for (int iter = 0; iter < mBotConfiguration._BotConfiguration.Count; iter++)
        {
            botConfig = mBotConfiguration._BotConfiguration[iter];
            if (botMedals >= mBotConfiguration._BotConfiguration[iter]._Medals._Min && botMedals <= mBotConfiguration._BotConfiguration[iter]._Medals._Max)
            {
                break;
            }
        }

        return botConfig;
    }

    public MultiplayerBotProfileConfiguration GetBotConfigForMode(StageManager.Mode mode, TournamentStages tournamentStage, int botMedals)
    {
        // Resolves the medal tier first. It returns null when there is no configuration or the
        // tier list is empty. Otherwise it returns null if the tier has no entry for the mode, or
        // if that mode has no profile for the stage.
        MultiplayerXPLevelBotConfiguration min = GetBotConfigForMedal(botMedals);

        if (min == null) 
        {
            return null;
        }

        MultiplayerTierBotConfiguration modeBotConfig = min._Modes.Find((MultiplayerTierBotConfiguration tierconfig) =>
        {
            return tierconfig._Mode == mode;
        });

        if (modeBotConfig == null)
        {
            return null;
        }

        MultiplayerBotProfileConfiguration profiles = modeBotConfig._BotProfiles.Find((MultiplayerBotProfileConfiguration botProfile) =>
        {
            return tournamentStage == botProfile._Stage;
        });

        return profiles;
    }

    public MultiplayerBotProfileConfiguration GetBotConfigForMode(StageManager.Mode mode, TournamentStages tournamentStage, MultiplayerXPLevelBotConfiguration botConfig)
    {

        // This overload skips the medal lookup and searches a tier the caller has already chosen.
        // It returns the first profile matching the mode and then the stage.
        MultiplayerTierBotConfiguration modeBotConfig = botConfig._Modes.Find((MultiplayerTierBotConfiguration tierconfig) =>
        {
            return tierconfig._Mode == mode;
        });

        if (modeBotConfig == null)
        {
            return null;
        }

        MultiplayerBotProfileConfiguration profiles = modeBotConfig._BotProfiles.Find((MultiplayerBotProfileConfiguration botProfile) =>
        {
            return tournamentStage == botProfile._Stage;
        });

        return profiles;
    }

    public float GetBotRematchDuration()
    {
        if (mBotConfiguration == null)
        {
            return 0.0f;
        }

        // The float overload of Random.Range can return both ends of the range.
        return UnityEngine.Random.Range(mBotConfiguration._RematchAcceptingDuration._Min, mBotConfiguration._RematchAcceptingDuration._Max);
    }

    public int GetBotMaxRematchAllowed()
    {
        if (mBotConfiguration == null)
        {
            return 0;
        }

        // The int overload of Random.Range excludes the maximum, so Min 1 and Max 3 yield 1 or 2.
        return UnityEngine.Random.Range(mBotConfiguration._MaxRematchAllowed._Min, mBotConfiguration._MaxRematchAllowed._Max);
    }

    public string GetBotUUIDPrefix()
    {
        if (mBotConfiguration == null)
        {
            return "BRADADEX-Bot";
        }

        return mBotConfiguration._BotUUIDPrefix;
    }

    public int GetMinimumAvgScore(Stage tier)
    {
        if (mBotConfiguration == null)
        {
            return GameDataConfig.GetInt("BotMinAvgScore", 500);
        }

        // Returns the first entry for the tier. If no entry matches, it falls back to the same
        // config-store value used when no configuration is loaded, with a default of 500.
        for (int iter = 0; iter < mBotConfiguration._MinScores.Length; iter++)
        {
            if (mBotConfiguration._MinScores[iter]._Tier == tier)
            {
                return mBotConfiguration._MinScores[iter]._Data;
            }
        }

        return GameDataConfig.GetInt("BotMinAvgScore", 500);
    }

    public int GetMinimumAverageScoringShots(Stage tier)
    {
        if (mBotConfiguration == null)
        {
            return CommonData.GetInt("BotMinAvgShots", 2);
        }

        // A missing array is treated the same as having no entry for the tier.
        if (mBotConfiguration._MinSuccessfulShots != null)
        {
            for (int iter = 0; iter < mBotConfiguration._MinSuccessfulShots.Length; iter++)
            {
                if (mBotConfiguration._MinSuccessfulShots[iter]._Tier == tier)
                {
                    return mBotConfiguration._MinSuccessfulShots[iter]._Data;
                }
            }
        }

        return CommonData.GetInt("BotMinAvgShots", 2);
    }

    public int GetScoringDataForWinPercent(Stage tier, float playerWinPercent)
    {
        if (mBotConfiguration == null)
        {
            return 0;
        }


        if (mBotConfiguration._BotScoringAverageWinningData != null)
        {
            // Only the first entry for the tier is used. Its _Data is a win-percent threshold.
            // Example: with a threshold of 0.6, a player at 0.7 gets _BonusShots._Max, and a
            // player at 0.5 gets _BonusShots._Min.
            for (int i = 0; i < mBotConfiguration._BotScoringAverageWinningData.Length; i++)
            {
                if (mBotConfiguration._BotScoringAverageWinningData[i]._Tier == tier)
                {
                    if (playerWinPercent >= mBotConfiguration._BotScoringAverageWinningData[i]._Data)
                    {
                        return mBotConfiguration._BotScoringAverageWinningData[i]._BonusShots._Max;
                    }
                    else
                    {
                        return mBotConfiguration._BotScoringAverageWinningData[i]._BonusShots._Min;
                    }
                }
            }
        }

        return 0;
    }

    public MultiplayerBotEmojiData GetEmojiItemsFor(MultiplayerBotEmojiLoc placement)
    {
        if (mBotConfiguration == null)
        {
            return null;
        }

        // Returns the first emoji set whose placement matches. A lookup with no match returns
        // null, just as it does before the configuration is loaded.
        for (int i = 0; i < mBotConfiguration._Emojis.Length; i++)
        {
            if (mBotConfiguration._Emojis[i]._Placement == placement)
            {
                return mBotConfiguration._Emojis[i];
            }
        }

        return null;
    }

    public FloatRange GetEmojisTimesGap()
    {
        if (mBotConfiguration == null)
        {
            // This is the default gap range used before the configuration is loaded.
            return new FloatRange { _Min = 3.0f, _Max = 5.0f };
        }

        return mBotConfiguration._TimeGapBetweenEmojis;
    }

    public IntRange GetBotMedalRangeAroundPlayersAvgMedals()
    {
        if (mBotConfiguration == null)
        {
            // The default lets a bot's medals fall from five below to five above the player's
            // average.
            return new IntRange { _Min = -5, _Max = 5 };
        }

        return mBotConfiguration._BotMedalRangeAroundPlayersAvgMedals;
    }

    public BotProfileData GetBotProfileDataForStage(Stage stage)
    {
        if (mBotConfiguration == null)
        {
            return new BotProfileData();
        }

        // Find returns the first entry for the stage, or null if there is none.
        var botProfileData = mBotConfiguration._BotProfileData.Find(p => p._Stage == stage);
        if (botProfileData == null)
        {
            CGDebug.LogException("No profile data present for stage " + stage, CGDebug.Priority.High);
            // For a missing stage, every range field gets a fresh IntRange so callers can read the
            // ranges without a null check. The bare object returned before the configuration is
            // loaded gets no such setup.
            botProfileData = new BotProfileData();
            botProfileData._MaxStadiumTierRange = new IntRange();
            botProfileData._TotalBallsUnlockedRange = new IntRange();
            botProfileData._TotalGoalsBlockedRange = new IntRange();
            botProfileData._TotalGoalsScoredRange = new IntRange();
            botProfileData._TotalLifeTimeShotsRange = new IntRange();
            botProfileData._TotalMatchesPlayedRange = new IntRange();
            botProfileData._TotalMatchesWonRange = new IntRange();
            botProfileData._TotalMedalsEarnedRange = new IntRange();
        }

        return botProfileData;
    }

    public IntRange GetLevelRange()
    {
        if (mBotConfiguration == null)
        {
            // The default level offset around the player's level is from five below to five above.
            IntRange intRange= new IntRange();
            intRange._Min= -5;
            intRange._Max = 5;
            return intRange;
        }
        return mBotConfiguration._BotLevelRangeAroundPlayersLevel;
    }

    public AbilityUsageData GetAbilityUsageForStage(Stage stage)
    {
        if (mBotConfiguration == null || mBotConfiguration._AbilityUsageData == null)
        {
            return null;
        }

        // Returns the first usage entry for the stage. The method returns null when the
        // configuration, the list or a matching entry is missing.
        var usageData = mBotConfiguration._AbilityUsageData.Find(p => p._Stage == stage);

        if (usageData != null)
        {
            return usageData;
        }

        return null;
    }

    public AudibleUsageData GetAudibleUsageForStage(Stage stage)
    {
        if (mBotConfiguration == null || mBotConfiguration._AudibleUsageData == null)
        {
            return null;
        }

        // This works like the ability lookup: first match for the stage, otherwise null.
        var usageData = mBotConfiguration._AudibleUsageData.Find(p => p._Stage == stage);

        if (usageData != null)
        {
            return usageData;
        }

        return null;
    }

    public FloatRange GetBotKickDelay() 
    {
        if (mBotConfiguration == null || mBotConfiguration._BotKickDelay == null)
        {
            // A missing delay entry gets the same default as a missing configuration.
            return new FloatRange { _Min = 1, _Max = 1.7f };
        }
        return mBotConfiguration._BotKickDelay;
    }

    public FloatRange GetAudibleUsageDelay()
    {
        if (mBotConfiguration == null || mBotConfiguration._AudibleUsageDelay == null)
        {
            return new FloatRange { _Min = 0.5f, _Max = 3 };
        }
        return mBotConfiguration._AudibleUsageDelay;
    }

    public int GetRandomNonAbilityBallLevel(Stage stage, BRADADEX.WebService.Rarity rarity)
    {
        if (mBotConfiguration == null || mBotConfiguration._BallLevelData == null)
        {
            // The int overload excludes 5, so the fallback level is 1 to 4.
            return UnityEngine.Random.Range(1, 5);
        }

        // The stage lookup runs again on each access. A missing stage entry or a missing
        // non-ability list falls back to levels 1 to 4.
        if (mBotConfiguration._BallLevelData.Find(p => p._Stage == stage) == null || mBotConfiguration._BallLevelData.Find(p => p._Stage == stage)._NonAbilityLevelData == null)
        {
            return UnityEngine.Random.Range(1, 5);
        }

        var nonAbilityLevel = mBotConfiguration._BallLevelData.Find(p => p._Stage == stage)._NonAbilityLevelData.Find(p => p._Rarirty == rarity);

        if (nonAbilityLevel != null && nonAbilityLevel._Range != null)
        {
            // A minimum of zero or below is raised to 1, and the maximum is excluded. Example: Min
            // 0 and Max 6 give a level from 1 to 5.
            return UnityEngine.Random.Range(nonAbilityLevel._Range._Min > 0 ? nonAbilityLevel._Range._Min : 1, nonAbilityLevel._Range._Max);
        }

        return UnityEngine.Random.Range(1, 5);

    }

    public int GetRandomAbilityBallLevel(Stage stage, BRADADEX.WebService.Rarity rarity, int minAbilityUnlockLevel)
    {
        if (mBotConfiguration == null || mBotConfiguration._BallLevelData == null)
        {
            // Range(n, n + 1) with ints always returns n, so every fallback gives exactly the
            // unlock level.
            return UnityEngine.Random.Range(minAbilityUnlockLevel, minAbilityUnlockLevel + 1);
        }

        if (mBotConfiguration._BallLevelData.Find(p => p._Stage == stage) == null || mBotConfiguration._BallLevelData.Find(p => p._Stage == stage)._AbilityLevelData == null)
        {
            return UnityEngine.Random.Range(minAbilityUnlockLevel, minAbilityUnlockLevel + 1);
        }

        var nonAbilityLevel = mBotConfiguration._BallLevelData.Find(p => p._Stage == stage)._AbilityLevelData.Find(p => p._Rarirty == rarity);

        if (nonAbilityLevel != null)
        {
            // _MaxRange counts how many levels are allowed starting at the unlock level. Example:
            // unlock level 3 with _MaxRange 4 gives 3 to 6.
            return UnityEngine.Random.Range(minAbilityUnlockLevel, minAbilityUnlockLevel + nonAbilityLevel._MaxRange);
        }

        return UnityEngine.Random.Range(minAbilityUnlockLevel, minAbilityUnlockLevel + 1);
    }
}
#endregion
