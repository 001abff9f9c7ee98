// Stand-in for the TapResearch SDK (paid surveys): not rebuilt. There is never a survey: the placement handed
// back has no survey wall, showing it does nothing, and no reward is ever given.
using System;
using UnityEngine;

public class TRPlacement
{
    public TRPlacement(int placementCode, bool isSurveyWallAvailable)
    {
        PlacementCode = placementCode;
        IsSurveyWallAvailable = isSurveyWallAvailable;
    }

    /// <summary>-1 when the SDK is not ready.</summary>
    public int PlacementCode { get; private set; }

    public bool IsSurveyWallAvailable { get; private set; }

    /// <summary>Opens the survey wall: there is none, so nothing opens.</summary>
    public void ShowSurveyWall()
    {
        Debug.Log("[TapResearch stand-in] no survey wall to show");
    }
}

/// <summary>A survey reward; none is ever given here.</summary>
public class TRReward
{
}

public static class TapResearch
{
    public static Action<TRPlacement> OnPlacementReady;

    public static Action<TRReward> OnReceiveReward;

    public static Action<TRPlacement> OnSurveyWallOpened;

    public static Action<TRPlacement> OnSurveyWallDismissed;

    public static void Configure(string apiToken)
    {
    }

    public static void SetUniqueUserIdentifier(string userIdentifier)
    {
    }

    /// <summary>Answers OnPlacementReady with a placement that has no survey wall.</summary>
    public static void InitPlacement(string placementIdentifier)
    {
        if (OnPlacementReady != null)
        {
            OnPlacementReady(new TRPlacement(0, false));
        }
    }
}
