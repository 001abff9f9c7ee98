/// <summary>
/// Panel asking the player to confirm sharing a result, on Twitter or Facebook.
/// </summary>
public class ConfirmSharePanel : GuiPanel
{
	public enum ShareType
	{
		TWITTER,
		FACEBOOK
	}
}
