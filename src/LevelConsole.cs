/// <summary>
/// The testers' level console: whether its "complete level" cheat finished the last match.
/// </summary>
public static class LevelConsole
{
    public static bool _UsedLevelCompleteCheat = false;
}
