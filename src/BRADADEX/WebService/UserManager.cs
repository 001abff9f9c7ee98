namespace BRADADEX.WebService
{
	/// <summary>
	/// Named by an alias in PostMatchLogic; no member of it is called.
	/// </summary>
	public static class UserManager
	{
	}
}
