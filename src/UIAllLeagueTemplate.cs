/*
 * Fills one row of the all-leagues list with the localized league name, a shield sprite from the
 * popup's atlas, and up and down arrows. Rows are set up from the top league down. The static
 * isPlayerSet flag, which the popup resets, records whether the player's row has passed. Rows
 * above it show only an up arrow, rows below only a down arrow, and the player's row shows both
 * except at the ends.
 */
using UnityEngine;

public class UIAllLeagueTemplate : MonoBehaviour 
{
    [SerializeField]
    UILabel leagueName = default;

    [SerializeField]
    UISprite shieldTexture = default;

    [SerializeField]
    UIAllLeaguesPopup allLeaguesPopup = default;

    [SerializeField]
    GameObject upArrow = default, downArrow = default;
    
    public static bool isPlayerSet = false;

    private const string SHIELD_BUNDLE_KEY = "leagueshields/";

    string mLeague;
    
    public void SetUpTemplate(string league, bool isLocalPlayer, int index)
    {
        Localization.onLocalize += OnLocalize;

        mLeague = league;

        UIAllLeaguesPopup.Leagues[] allLeagues = (UIAllLeaguesPopup.Leagues[])System.Enum.GetValues(typeof(UIAllLeaguesPopup.Leagues));

        leagueName.text = Localization.Get(league.ToLower());

        upArrow.SetActive((!isPlayerSet || isLocalPlayer) && index != allLeagues.Length-1);
        downArrow.SetActive((isPlayerSet || isLocalPlayer) && index != 0);

        if(allLeaguesPopup != null && allLeaguesPopup.leagueLeaderBoard.leagueAtlas != null)
        {
            shieldTexture.atlas = allLeaguesPopup.leagueLeaderBoard.leagueAtlas;
            shieldTexture.spriteName = league;
        }

        if (isLocalPlayer && !isPlayerSet)
            isPlayerSet = true;

        gameObject.SetActive(true);

    }

    /// <summary>
    /// Unsubscribes on its first call, so the label follows only the next language change.
    /// </summary>
    void OnLocalize()
    {
        Localization.onLocalize -= OnLocalize;

        if (!string.IsNullOrEmpty(mLeague))
        {
            leagueName.text = Localization.Get(mLeague.ToLower());
        }
    }

    void OnDestroy()
    {
        Localization.onLocalize -= OnLocalize;
    }
}
