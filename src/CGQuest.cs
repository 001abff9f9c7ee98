/*
 * Holds quest settings that are read from and written to JSON through Newtonsoft, and fetches each
 * quest's GameSparks leaderboard. CGQuest keeps a quest's win conditions, rewards, energy cost and
 * collect goals. Its leaderboard short code feeds two request methods, which send asynchronously
 * and report back through optional callbacks. QuestCollectData keeps the serialized collect target
 * apart from a runtime counter, so progress counted during play never overwrites the configured
 * goal. The carrier, reward and energy classes are plain containers.
 */
using SelneRa;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using BRADADEX.WebService;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarrierInfo
{
    /// <summary>
    /// @brief A helper function to retrieve the primary carrier name.
    /// </summary>
    /// <returns>Carrier Name.</returns>
    public static string GetCarrierName()
    {
        return String.Empty;
    }

    /// <summary>
    /// @brief A helper function to retrieve the primary ISO Country Code.
    /// </summary>
    /// <returns>Carrier ISO Country Code.</returns>
    public static string GetIsoCountryCode()
    {
        return String.Empty;
    }
}

public class QuestData
{
    public CGQuest[] quest;
}

public class RoundBasedEnergy
{
	public int energyCost;
	public bool consumeEnergyOnLevelComplete;
}

public class ArrayOfBallRewards
{
    public CollectibleRewards[] collectibleRewards;
}

[System.Serializable]
public class CollectibleRewards
{
    public ItemListType rewardType;
    public string reward;
}

public class CGQuest
{
    public int matchID;
    /// <summary>
    /// Short code sent as the leaderboard id by both leaderboard requests below.
    /// </summary>
    public string leaderboard;
    public Rewards rewards;
    public int numberOfShots;
    public float time;
    public int goals;
    public int score;
    public Quest_Type questType;
    public int energyCost;
    public bool trainingRound;
    public int collectStarsCount;
    public List<QuestCollectData> collectData;

	/// <summary>
	/// Kept out of JSON (de)serialization, so these values exist only at runtime and start at zero
	/// on each deserialized quest.
	/// </summary>
	[JsonIgnore]
	public int outOfKickShots;
    [JsonIgnore]
    public int outOfKickTime;
    [JsonIgnore]
    public int outOfKickCost;

    /// <summary>
    /// Asks GameSparks for the entries around the current player on this quest's leaderboard. The
    /// lambda runs when the response arrives, not before this method returns. onFailure gets no
    /// error details and onSuccess gets the entry list; either callback may be null.
    /// </summary>
    public void GetLeaderboardEntries(int entryCount, bool socialOnly, Action<GSEnumerable<AroundMeLeaderboardResponse._LeaderboardData>> onSuccess, Action onFailure)
    {
        AroundMeLeaderboardRequest request = new AroundMeLeaderboardRequest();
        // Not erroring on a non-social player lets a social-only request still succeed for a
        // player without social links.
        request.SetDontErrorOnNotSocial(true)
                .SetSocial(socialOnly)
                .SetLeaderboardShortCode(leaderboard)
                .SetEntryCount(entryCount);
        request.Send((response) =>
        {
            if (response.HasErrors)
            {
                if (onFailure != null)
                {
                    onFailure();
                }
            }
            else
            {
                if (CGDebug.CanLog(CGDebug.Mask.WebService))
                    Debug.Log("CampaignLevel::GetGlobalLeaderboardEntries failed: " + response.BaseData.JSON.ToString());
                GSEnumerable<AroundMeLeaderboardResponse._LeaderboardData> data = response.Data;
                if (onSuccess != null)
                {
                    onSuccess(data);
                }
            }
        });
    }

    /// <summary>
    /// Same flow as GetLeaderboardEntries, but requests the leaderboard from the top instead of
    /// around the player. On failure it logs the error JSON when web-service logging is enabled.
    /// </summary>
    public void GetGlobalLeaderboardEntries(int entryCount, bool socialOnly, Action<GSEnumerable<LeaderboardDataResponse._LeaderboardData>> onSuccess, Action onFailure)
    {
        LeaderboardDataRequest request = new LeaderboardDataRequest();
        request.SetDontErrorOnNotSocial(true)
                .SetSocial(socialOnly)
                .SetLeaderboardShortCode(leaderboard)
                .SetEntryCount(entryCount);
        request.Send((response) =>
        {
            if (response.HasErrors)
            {
                if (CGDebug.CanLog(CGDebug.Mask.WebService))
                    Debug.Log("CampaignLevel::GetGlobalLeaderboardEntries failed : " + response.Errors.JSON.ToString());
                if (onFailure != null)
                {
                    onFailure();
                }
            }
            else
            {
                if (CGDebug.CanLog(CGDebug.Mask.WebService))
                    Debug.Log("CampaignLevel::GetGlobalLeaderboardEntries failed: " + response.BaseData.JSON.ToString());
                GSEnumerable<LeaderboardDataResponse._LeaderboardData> data = response.Data;
                if (onSuccess != null)
                {
                    onSuccess(data);
                }
            }
        });
    }
}
[Serializable]
public class QuestCollectData
{
    /// <summary>
    /// Both fields are (de)serialized, and the enum is written as its name string rather than its
    /// number.
    /// </summary>
    [JsonProperty]
    [JsonConverter(typeof(StringEnumConverter))]
    public CollectibleType collectibleType;
    [JsonProperty]
    public int collectCount;

    /// <summary>
    /// Runtime progress, kept apart from collectCount so play never changes the target read from
    /// JSON.
    /// </summary>
    [JsonIgnore]
    private int mCollectCount;

    public QuestCollectData(CollectibleType collectibleType, int collectCount)
    {
        this.collectibleType = collectibleType;
        this.collectCount = collectCount;
    }

    /// <summary>
    /// Newtonsoft uses a public parameterless constructor when one exists, so deserialized items
    /// start with zero progress.
    /// </summary>
    public QuestCollectData()
    {
        Reset();
    }

    /// <summary>
    /// Adds inValue (default 1) to progress with no upper bound; reaching collectCount is not
    /// checked here.
    /// </summary>
    public void OnCollect(int inValue = 1)
    {
        mCollectCount += inValue;
    }

    public int GetCollectCount()
    {
        return mCollectCount;
    }

    /// <summary>
    /// Call between attempts so counting starts again from zero.
    /// </summary>
    public void Reset()
    {
        mCollectCount = 0;
    }
}
