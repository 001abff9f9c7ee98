/// <summary>
/// State names for BullyFSM.ChangeState, as States holds them.
/// </summary>
public static class StateNames
{
	public const string OneVsOne = States.OneVsOne;
}
