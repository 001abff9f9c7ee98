/// <summary>
/// The credits screen opened from the settings panel; it closes itself when hidden.
/// </summary>
public class CreditsPanel : GuiPanel
{
	public void OnCloseClicked()
	{
		Hide(true);
	}

	protected override void OnHidden()
	{
		base.OnHidden();
		Destroy(gameObject);
	}
}
