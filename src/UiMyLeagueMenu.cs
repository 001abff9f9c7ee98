/// <summary>
/// The league list of the player's own league (the league result screen's board).
/// </summary>
public class UiMyLeagueMenu : UiGlobalLeagueMenu
{
}
