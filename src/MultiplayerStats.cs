/*
 * Carries a player's multiplayer profile: identity, match counts, crowns, outfit ids, per-match
 * score arrays and a profile icon texture. The JSON constructor parses a whole MultiplayerStats
 * from the string, copies its fields, and sends the icon URL through SetProfileIcon.
 * SetProfileIcon either assigns the default texture at once or starts a ResourceManager load,
 * whose callback sets the icon later. GetProfileIcon returns the icon field as it was last set.
 * After a URL load starts, it shows the loaded texture only once that callback has run.
 */
using System.Collections.Generic;
using SelneRa;

public class MultiplayerUserData
{
    public string _SkinId = string.Empty;
    public string _HairId = string.Empty;
    public string _ShirtId = string.Empty;
    public string _ShortsId = string.Empty;
    public string _SocksId = string.Empty;
    public string _ShoesId = string.Empty;
}

public class MultiplayerStats
{
    public string _PlayerId;
    public string _PlayerName;
    public string _IconUrl;
    public string _Country;

    public int _TotalMatchesPlayed;
    public int _TotalMatchesWon;
    public int _TotalMatchesTied;
    public int _WinningStreak;
    public int _CurrentLevel;
    public int _Crowns;
    public MultiplayerUserData _UserCustomization = new MultiplayerUserData();

    //<match string, score int[]>
    public Dictionary<string, int[]> _PrevMatchesScores = new Dictionary<string, int[]>();

    UnityEngine.Texture mProfileIcon;

    public MultiplayerStats()
    {
    }

    /// <summary>
    /// Parses into a temporary instance and copies its fields across. The score dictionary and the
    /// customization object are assigned by reference, not cloned. An empty or null URL in the JSON
    /// gives the default icon straight away.
    /// </summary>
    public MultiplayerStats(string json, UnityEngine.Texture inDefaultProfileIcon)
    {
        MultiplayerStats mMultiplayerStats = json.FromJson<MultiplayerStats>();

        _PlayerId = mMultiplayerStats._PlayerId;
        _PlayerName = mMultiplayerStats._PlayerName;
        _Country = mMultiplayerStats._Country;
        SetProfileIcon(mMultiplayerStats._IconUrl, inDefaultProfileIcon);
        _TotalMatchesPlayed = mMultiplayerStats._TotalMatchesPlayed;
        _TotalMatchesWon = mMultiplayerStats._TotalMatchesWon;
        _TotalMatchesTied = mMultiplayerStats._TotalMatchesTied;
        _WinningStreak = mMultiplayerStats._WinningStreak;
        _CurrentLevel = mMultiplayerStats._CurrentLevel;
        _Crowns = mMultiplayerStats._Crowns;
        _PrevMatchesScores = mMultiplayerStats._PrevMatchesScores;
        _UserCustomization = mMultiplayerStats._UserCustomization;
    }

    public void SetProfileIcon(string inURL, UnityEngine.Texture inDefaultProfileIcon)
    {
        _IconUrl = inURL;
        
        if (string.IsNullOrEmpty(_IconUrl))
        {
            mProfileIcon = inDefaultProfileIcon;
        }
        else
        {
            ResourceManager.LoadURL(inURL, OnTextureLoaded, ResourceManager.ResourceType.Texture, inDefaultProfileIcon, false, false);
        }
    }

    /// <summary>
    /// On COMPLETE, the loaded object becomes the icon, or null if it is not a Texture. On ERROR,
    /// the icon falls back to the user-data object. Any other event leaves the icon unchanged.
    /// </summary>
    void OnTextureLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            mProfileIcon = inObject as UnityEngine.Texture;
        }
        else if (inEvent == ResourceEvent.ERROR)
        {
            mProfileIcon = inUserData as UnityEngine.Texture;  // It was passed in from SetProfileIcon above
        }
    }

    public UnityEngine.Texture GetProfileIcon()
    {
        return mProfileIcon;
    }
}
