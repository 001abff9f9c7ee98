using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for an item of the "gameItems" data set: a ball or a piece of
	/// outfit, with its look, its rarity, the tier that unlocks it and, for balls, the stats of
	/// every level.
	/// </summary>
	[Serializable]
	public class GameItem
	{
		public GameItem() {}

		public enum ItemType
		{
			None,
			Face,
			HalfSleeve,
			FullSleeve,
			Hoodie,
			TShirt,
			Shorts,
			Pants,
			Socks,
			Shoes,
			Ball,
			Hair,
			Eyewear,
			SkinType,
			FacialHair,
			Avatar
		}

		/// <summary>
		/// Cut of a shirt or of shorts, which decides which limbs the outfit covers.
		/// </summary>
		public enum Subcategory
		{
			None,
			TShirt,
			JerseySS,
			JerseyLS,
			Hoodie,
			Shorts,
			Pants
		}

		/// <summary>
		/// The special ability a ball unlocks at unlockAbilityLevel.
		/// </summary>
		public enum AbilityType
		{
			None,
			EagleEye,
			Freeze,
			Ghost,
			MirrorImage,
			MultiBall,
			Slow,
			AeroDynamic,
			Banana,
			Teleport
		}

		/// <summary>
		/// The stat a ball is best at.
		/// </summary>
		public enum Stats
		{
			Accuracy,
			Curve,
			Speed
		}

		/// <summary>
		/// A ball's stats at one level; levels[0] is level 1.
		/// </summary>
		[Serializable]
		public class ItemLevel
		{
			[JsonProperty]
			public float accuracy { get; private set; }

			[JsonProperty]
			public float curve { get; private set; }

			[JsonProperty]
			public float speed { get; private set; }
		}

		[JsonProperty]
		public string _id { get; private set; }

		[JsonProperty]
		public ItemType type { get; private set; }

		[JsonProperty]
		public Subcategory subcategory { get; private set; }

		[JsonProperty]
		public string displayName { get; private set; }

		[JsonProperty]
		public string description { get; private set; }

		[JsonProperty]
		public Rarity rarity { get; private set; }

		[JsonProperty]
		public string previewImgId { get; private set; }

		[JsonProperty]
		public string maleAssetId { get; private set; }

		[JsonProperty]
		public string femaleAssetId { get; private set; }

		[JsonProperty]
		public int stadiumTierUnlock { get; private set; }

		[JsonProperty]
		public int minTier { get; private set; }

		/// <summary>
		/// Id of the entry in the catalog's upgradePaths that prices each level-up.
		/// </summary>
		[JsonProperty]
		public string upgradePath { get; private set; }

		[JsonProperty]
		public List<ItemLevel> levels { get; private set; }

		[JsonProperty]
		public AbilityType abilityType { get; private set; }

		[JsonProperty]
		public int unlockAbilityLevel { get; private set; }

		[JsonProperty]
		public Stats primaryStat { get; private set; }

		/// <summary>
		/// The locker-room slot the item is shown in; set on the client, never sent by the server.
		/// </summary>
		[JsonIgnore]
		public SelneRa.UI.Locker.Customisation.ItemSlot slot { get; set; }
	}
}
