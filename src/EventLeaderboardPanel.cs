/// <summary>
/// The panel of the event leaderboard screen (EventLeaderboard fills it and shows it).
/// </summary>
public class EventLeaderboardPanel : GuiPanel
{
}
