/*
 * XML-bound medal rules. The MedalSystemRuleSet root holds RuleSet entries, each wrapping one Mode
 * keyed by GameType. A Mode holds an unlock requirement and a Tiers list, where each Tier carries
 * win and lose amounts, a total needed to unlock it, and a list of bag unlock thresholds. A
 * separate GameModeUnlockInfo table maps game mode names to medal requirements. Lookups go mode,
 * then rule set, then tiers, then tier, then bag, and return 0 or null when a step finds nothing.
 * Lookups use List.Find, so when entries are duplicated, the first one wins.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SelneRa.SoccerHeroes.Gameplay.MedalSystem
{
	[System.Serializable]
	[XmlRoot ("MedalSystemRuleSet")]
	public class MedalSystemRuleSet
	{
		/// <summary>
		/// XmlElement on a list makes each RuleSet a repeated child element directly under the
		/// root, with no wrapper element.
		/// </summary>
		[XmlElement("RuleSet")]public List<RuleSet> _RuleSet;
		[XmlElement("GameModeUnlockInfo")]public GameModeUnlockInfo _GameModeUnlockInfo;

		#region RULESETS_FOR_GAMEMODE
		public int GetAmountOnWinForMode(GameType inGameMode, int inTierNo)
		{
			Tiers.Tier inTier = GetTierRuleSet(GetRuleSetForMode(inGameMode), inTierNo);
			if(inTier != null)
			{
				return GetTierAmountOnWinOrLose(inTier, inTierNo, true);
			}
			return 0;
		}
		public int GetAmountOnLoseForMode(GameType inGameMode, int inTierNo)
		{
			Tiers.Tier inTier = GetTierRuleSet(GetRuleSetForMode(inGameMode), inTierNo);
			if(inTier != null)
			{
				return GetTierAmountOnWinOrLose(inTier, inTierNo, false);
			}
			return 0;
		}
		public RuleSet GetRuleSetForMode(GameType inMode)
		{
			// Returns the first rule set whose mode key matches, or null when the XML has no entry
			// for that mode; that null then makes every caller's result 0.
			RuleSet outRuleSet = _RuleSet.Find((RuleSet p )=> p._Mode._Key == inMode);
			if(outRuleSet == null)
			{

			}
			return outRuleSet;
		}
		public int GetRequiredQuantityToUnlockMode(GameType inGameMode)
		{
			RuleSet l_RuleSet = GetRuleSetForMode(inGameMode);
			if(l_RuleSet != null)
			{
				return l_RuleSet._Mode._MedalsRequiredToUnlockMode;
			}
			return 0;
		}
		public Tiers GetTiersForRuleSet(RuleSet inRuleSet)
		{
			// A null rule set gives null tiers, which GetAmountToWinBagForTier and
			// GetTotalAmountToUnlockTier test before searching.
			Tiers l_Tiers = null;
			if(inRuleSet != null)
			{
				l_Tiers = inRuleSet._Mode._Tiers;
			}
			else
			{

			}
			return l_Tiers;
		}
		public Tiers.Tier GetTierRuleSet(RuleSet inRuleSet, int inTierNo)
		{
			Tiers.Tier l_Tier = null;
			if(inRuleSet != null)
			{
				// Tiers are matched by their TierNo value, not by list position, so TierNo 3 can
				// appear anywhere in the XML.
				l_Tier = GetTiersForRuleSet(inRuleSet)._Tier.Find(delegate(Tiers.Tier t) {
					return t._TierNo == inTierNo;
				});
				if(l_Tier == null)
				{

				}
			}
			return l_Tier;
		}
		public int GetTierAmountOnWinOrLose(Tiers.Tier inTier, int inTierNo, bool Won)
		{
			int outAmount = 0;
			if(inTier != null)
			{
				// The Won flag picks MedalsOnWin when true and MedalsOnLose when false.
				outAmount = (Won) ? inTier._MedalsOnWin : inTier._MedalsOnLose;
			}
			else
			{

			}
			return outAmount;
		}
		public int GetAmountToWinBagForTier(int inTierNo, GameType inGameMode, string inBagId)
		{
			int totalAmtToWinBag = 0;
			Tiers l_Tiers = GetTiersForRuleSet(GetRuleSetForMode(inGameMode));
			// A negative tier number or a mode with no tiers skips the search and returns 0.
			if(inTierNo >= 0 && l_Tiers != null)
			{
				Tiers.Tier l_Tier = l_Tiers._Tier.Find(delegate(Tiers.Tier t) {
					return t._TierNo == inTierNo;
				});
				// When the tier is missing, the bag lookup is skipped. Bags are matched by an
				// exact, case-sensitive comparison of their ID strings.
				Tiers.Tier.BagUnlockInfo l_BagUnlockInfo = (l_Tier == null) ? null : l_Tier._BagUnlockInfo.Find(delegate(Tiers.Tier.BagUnlockInfo p) {
					return p._BagID == inBagId;
				});
				if(l_BagUnlockInfo != null)
				{
					totalAmtToWinBag = l_BagUnlockInfo._MedalsToUnlockBag;
				}
				else
				{

				}
			}
			return totalAmtToWinBag;
		}
		public int GetTotalAmountToUnlockTier(int inTierNo, GameType inGameMode)
		{
			int totalAmtToWinBag = 0;
			Tiers l_Tiers = GetTiersForRuleSet(GetRuleSetForMode(inGameMode));
			if(inTierNo >= 0 && l_Tiers != null)
			{
				Tiers.Tier l_Tier = l_Tiers._Tier.Find(delegate(Tiers.Tier t) {
					return t._TierNo == inTierNo;
				});
				if(l_Tier != null)
				{
					// The result is the tier's TotalMedalsToUnlockTier; a missing tier leaves it
					// at 0.
					totalAmtToWinBag = l_Tier._TotalMedalsToUnlockTier;
				}
			}
			return totalAmtToWinBag;
		}
		#endregion	

		public int GetRequiredAmountToUnlockGameMode(string inGameMode)
		{
			int l_RequiredAmount = 0;
			// Both the table and its list are checked, so a rule set XML without a
			// GameModeUnlockInfo element yields 0.
			if(_GameModeUnlockInfo != null && _GameModeUnlockInfo._UnlockInfo != null)
			{
				l_RequiredAmount = _GameModeUnlockInfo.GetMedalsRequiredToUnlockGameMode(inGameMode);
			}
			else
			{

			}
			return l_RequiredAmount;
		}
	}
	#region SERIALIZED_CLASSES
	[System.Serializable]
	public class RuleSet
	{
		[XmlElement("Mode")]public Mode _Mode;
	}
	[System.Serializable]
	public class Mode
	{
		[XmlElement("Key")]public GameType _Key;
		[XmlElement("MedalsRequiredToUnlockMode")]public int _MedalsRequiredToUnlockMode;
		[XmlElement("Tiers")]public Tiers _Tiers;
	}
	[System.Serializable]
	public class Tiers
	{
		[System.Serializable]
		public class Tier
		{
			[XmlElement("TierNo")]public int _TierNo;
			[XmlElement("MedalsOnWin")]public int _MedalsOnWin;
			[XmlElement("MedalsOnLose")]public int _MedalsOnLose;
			[XmlElement("TotalMedalsToUnlockTier")]public int _TotalMedalsToUnlockTier;
			[XmlElement("BagUnlockInfo")]public List<BagUnlockInfo> _BagUnlockInfo;
			[System.Serializable]
			public class BagUnlockInfo
			{
				[XmlElement("MedalsToUnlockBag")]public int _MedalsToUnlockBag;
				[XmlElement("BagID")]public string _BagID = string.Empty;
			}
		}
		/// <summary>
		/// Repeated Tier elements sit directly inside the Tiers element.
		/// </summary>
		[XmlElement("Tier")]public List<Tier> _Tier;
	}
	public class GameModeUnlockInfo
	{
		[XmlElement("UnlockInfo")]public List<UnlockInfo> _UnlockInfo;
		public class UnlockInfo
		{
			[XmlElement("GameMode")]public string _ModeName;
			[XmlElement("MedalsToUnlockGameMode")]public int _MedalsToUnlockGameMode;
		}
		public int GetMedalsRequiredToUnlockGameMode(string inGameMode)
		{
			int l_MedalsRequiredToUnlockGameMode = 0;
			if(_UnlockInfo != null)
			{
				// Game modes here are matched by a string name with ordinal equality, unlike the
				// GameType keys used by RuleSet; an unknown name returns 0.
				UnlockInfo l_UnlockInfo = _UnlockInfo.Find(delegate(UnlockInfo ui) {
					return ui._ModeName == inGameMode;
				});
				if(l_UnlockInfo != null)
				{
					l_MedalsRequiredToUnlockGameMode = l_UnlockInfo._MedalsToUnlockGameMode;
				}
			}
			return l_MedalsRequiredToUnlockGameMode;
		}
	}
	#endregion
}
