using UnityEngine;

/// <summary>
/// The loading overlay: a panel that covers the screen with a localized text (by default
/// "loading") while the game waits, and optionally a title and a description, as for the "no
/// internet" notice. GuiManager shows and hides it; while it is up a later text replaces the one
/// shown only if that one was given as Overridable.
/// </summary>
public class UiTransitionPanel : GuiPanel
{
	public enum TextPriority
	{
		Overridable
	}

	public UILabel _Text;
	public UILabel _Title;
	public UILabel _Description;

	private TextPriority mPriority = TextPriority.Overridable;

	/// <summary>
	/// Shows the panel with the text of inTextKey. inTitleKey and inDescriptionKey, when given,
	/// fill the title and description, which are hidden otherwise.
	/// </summary>
	public void ShowTransition(string inTextKey, TextPriority inPriority, string inTitleKey = null, string inDescriptionKey = null)
	{
		bool lReplaceText = !isShown || mPriority == TextPriority.Overridable;
		if (lReplaceText)
		{
			mPriority = inPriority;
			SetLabel(_Text, inTextKey);
			SetLabel(_Title, inTitleKey);
			SetLabel(_Description, inDescriptionKey);
		}

		if (!isShown)
		{
			Show();
		}
	}

	static void SetLabel(UILabel inLabel, string inKey)
	{
		if (inLabel == null)
		{
			return;
		}

		bool lHasText = !string.IsNullOrEmpty(inKey);
		inLabel.text = lHasText ? Localization.Get(inKey) : string.Empty;
		inLabel.gameObject.SetActive(lHasText);
	}
}
