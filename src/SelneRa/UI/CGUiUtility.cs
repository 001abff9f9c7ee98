namespace SelneRa.UI
{
	/// <summary>
	/// Static helpers for the UI, imported with "using static" (UiBottomBar); none of them is
	/// called by the code there is.
	/// </summary>
	public static class CGUiUtility
	{
	}
}
