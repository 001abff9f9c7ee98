namespace BRADADEX.WebService
{
	/// <summary>
	/// Named values of a game item's ability kind, for code that asks whether a consumable is in
	/// play.
	/// </summary>
	public static class GameItemType
	{
		public static class Type
		{
			/// <summary>
			/// No consumable ability: the ability kind None.
			/// </summary>
			public const GameItem.AbilityType NoConsumables = GameItem.AbilityType.None;
		}
	}
}
