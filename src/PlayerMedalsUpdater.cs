/*
 * Keeps a label showing the player's medal count. It refreshes from UserData on enable, when
 * Facebook is linked with GameSparks, when profile data updates and when the main menu screen
 * loads; callers can also push a value directly.
 */
using UnityEngine;

public class PlayerMedalsUpdater : MonoBehaviour
{
    [SerializeField]
    private UILabel mMedals = null;
    [SerializeField]
    private bool mUpdateOnEnable = true;

    public void UpdateMedals()
    {
        if (mMedals != null)
        {
            mMedals.text = UserData.pPlayer.medals.ToString();
        }
    }

    public void UpdateMedals(int medals)
    {
        if (mMedals != null)
        {
            mMedals.text = medals.ToString();
        }
    }

    void Start()
    {
        UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;
        BRADADEX.WebService.GSPVPResults.OnProfileDataUpdated += () => { UpdateMedals(); };

        // The main-menu subscription is made only if UiMainMenu already exists when Start runs.
        if (GuiSingleton<UiMainMenu>.HasInstance())
            GuiSingleton<UiMainMenu>.Instance.OnScreenLoaded += OnScreenLoaded;
    }

    void OnFacebookLinkedWithGamesparks()
    {
        UpdateMedals();
    }

	void OnEnable ()
    {
        if (mUpdateOnEnable)
            UpdateMedals();
    }

    void OnScreenLoaded(UiMainMenu.MainScreenType screenType)
    {
        // Only the MAINMENU screen type triggers a refresh.
        if (screenType == UiMainMenu.MainScreenType.MAINMENU)
            UpdateMedals();
    }
}
