/*
 * Static entry point for medal rules and the player's medal counts. Init asks ResourceManager for
 * the rule set XML, and OnLoadingRuleSet deserializes it into a static field. Until that succeeds,
 * pIsReady is false and every rule-based query returns 0. Player-side values are read from and
 * written to UserData.pInstance. Writes to a tier's medals are followed by UserData.Save. The
 * state-based overloads turn a state string into a mode through GetModeForState, then reuse the
 * per-tier methods, so they depend on KOTournamentManager.CurrentGameType being set first.
 */
using UnityEngine;
using System.Xml.Serialization;
using GameSparks.Core;
using GameSparks.Api.Requests;
namespace SelneRa.SoccerHeroes.Gameplay.MedalSystem
{
	/// <summary>
	/// Static facade over the medal rule set loaded from XML and the player's medals kept in
	/// UserData; the rule-set queries fall back to 0 or false rather than failing.
	/// </summary>
	public class MedalSystemManager
	{
		/// <summary>
		/// Stays null until a load deserializes successfully; a later failed reload leaves the
		/// previous rule set in place, because the assignment is skipped when deserialization
		/// throws.
		/// </summary>
		private static MedalSystemRuleSet mMedalSystemRuleSet;
		private static MedalSystemRuleSet pMedalSystemRuleSet
		{
			get
			{
				if (mMedalSystemRuleSet != null)
				{
					return mMedalSystemRuleSet;
				}
				return null;
			}
		}

		/// <summary>
		/// Guards every rule-set lookup below, so callers get 0 instead of a null dereference
		/// before loading finishes.
		/// </summary>
		public static bool pIsReady
		{
			get
			{
				return mMedalSystemRuleSet != null;
			}
		}

		public static bool _OverrideMedalsCountForTiers = false;
		public static bool _OverrideMedalsCountForMode = false;

		public static void Init()
		{
			ReInit("medal_system_rule_set.xml");
		}
		private static void ReInit(string inAssetName)
		{
			// The rule set arrives through the OnLoadingRuleSet callback, not as a return value;
			// queries made before that callback runs still see pIsReady as false.
			ResourceManager.Load(inAssetName, OnLoadingRuleSet, ResourceManager.ResourceType.Text);
		}
		private static void OnLoadingRuleSet(ResourceEvent inEvent, string inURL, object inObject, object inUserdata)
		{
			// Only a COMPLETE event is deserialized; a FAILED event changes nothing, so readiness
			// stays as it was.
			if(inEvent == ResourceEvent.COMPLETE)
			{
				try
				{
					mMedalSystemRuleSet = Utilities.DeserializeFromXml<MedalSystemRuleSet >(inObject as string, inURL, true);
				}
				catch(System.Exception outError)
				{
					// The exception is logged and swallowed, so on a first load the manager simply
					// stays not ready.
					CGDebug.LogException ("Failed to deseriazlie [medal_system_rule_set.xml] with error " + outError.Message,CGDebug.Priority.High);
				}
			}
			else if(inEvent == ResourceEvent.FAILED)
			{

			}
		}

		#region PER TIER / TOTAL
		/// <summary>
		/// The rule-set queries return 0 until the rule set is ready; the medals won are kept per
		/// tier and mode in UserData.
		/// </summary>
		public static int GetTotalAmountWonForTier(int inTierNo, GameType inGameType)
		{
			return 0;
		}
		public static bool CanRewardBagForTier(int inTierNo, GameType inGameType)
		{
			// A tier that asks for no medals has no bag to hand out.
			int l_Required = GetRequiredAmountToUnlockBagForTier(inTierNo, inGameType);
			// Example: required 10, won 12 gives true; won 9 gives false. Required 0, which
			// happens before loading or when the player has no bag, gives false however many
			// medals were won.
			bool l_UnlockBag = l_Required > 0 && GetAmountWonForTier(inTierNo, inGameType) >= l_Required;
			return l_UnlockBag;
		}
		#endregion

		#region PER STATE/TIER
		/// <summary>
		/// A selection state (OneVsOne, KOTournament) holds two modes; the one its toggle chose is
		/// KOTournamentManager.CurrentGameType.
		/// </summary>
		private static GameType GetModeForState(string inState)
		{
			return KOTournamentManager.CurrentGameType;
		}
		public static bool CanRewardBagForState(string inState, int inTierNo)
		{
			return CanRewardBagForTier(inTierNo, GetModeForState(inState));
		}
		public static int GetAmountWonForTier(int inTierNo, GameType inGameType)
		{
			// Reads UserData directly, so this works even before the rule set is ready; the
			// returned tier info is used without a null check.
			return UserData.pInstance.GetTierInfoForMode(inTierNo, inGameType).MedalsWon;
		}
		public static int GetTotalAmountWonForState(string inState, int inTier)
		{
			int l_Total = 0;
			return l_Total;
		}
		public static int GetAmountWonForState(string inState, int inTier)
		{
			int l_Amount = GetAmountWonForTier(inTier, GetModeForState(inState));
			return l_Amount;
		}		
		#endregion
		#region PER MODE
		public static int GetAmountOnWinForMode(GameType inMode, int inTierNo)
		{
			// Example: if the mode's tier lists MedalsOnWin 5, this returns 5; if the mode or tier
			// is not in the rule set, it returns 0.
			return pIsReady ? pMedalSystemRuleSet.GetAmountOnWinForMode(inMode, inTierNo) : 0;
		}
		public static int GetAmountOnLoseForMode(GameType inMode, int inTierNo)
		{
			return pIsReady ? pMedalSystemRuleSet.GetAmountOnLoseForMode(inMode, inTierNo) : 0;
		}
		#endregion
		#region GAMEMODE UNLOCK
		public static int GetRequiredQuanitityToUnlockMode(GameType inGameType)
		{	
			return pIsReady ? pMedalSystemRuleSet.GetRequiredQuantityToUnlockMode(inGameType) : 0;
		}
		public static int GetRequiredQuantityToUnlockGameMode(string inGameMode)
		{
			int l_MedalsRequiredToUnlockMode = pIsReady ? pMedalSystemRuleSet.GetRequiredAmountToUnlockGameMode(inGameMode) : 0;
			return l_MedalsRequiredToUnlockMode;
		}
		#endregion

		public static int GetRequiredAmountToUnlockBagForTier(int inTierNo, GameType inGameMode)
		{
			if (!pIsReady)
			{
				return 0;
			}
			// The player's current bag for the tier decides which BagUnlockInfo entry is used; if
			// there is no bag, the result is 0, and CanRewardBagForTier then returns false.
			var l_Bag = UserData.pInstance.GetTierBagForMode(inTierNo, inGameMode);
			return l_Bag != null ? pMedalSystemRuleSet.GetAmountToWinBagForTier(inTierNo, inGameMode, l_Bag.ID) : 0;
		}
		public static int GetTotalAmountToUnlockTier(int inTierNo, GameType inGameType)
		{
			return pIsReady ? pMedalSystemRuleSet.GetTotalAmountToUnlockTier(inTierNo, inGameType) : 0;
		}

		public static int GetCurrentMedalCount()
		{
			return UserData.pInstance.CurrentMedals;
		}
		public static int GetPlayersTotalMedals()
		{
			return UserData.pInstance.GetTotalMedals();
		}
		public static void AddOrDeductCurrentAmount(int amount, bool add)
		{
			// The add flag chooses between adding and deducting; the arithmetic and any saving
			// happen inside UserData.
			UserData.UpdateCurrentMedalCount(amount, add);
		}
		public static void AddTotalAmount(int amount)
		{
			UserData.UpdateTotalMedals(amount);
		}
		#region VALUE UNLOCKED BY STATE
		/// <summary>
		/// Overload without an amount: it adds the mode's win amount for the tier; the other
		/// overload takes the amount explicitly.
		/// </summary>
		public static void AddAmountForTier(int tier, GameType gameType)
		{
			// Before the rule set is ready, the win amount is 0, so this call adds nothing but
			// still saves.
			AddAmountForTier(tier, GetAmountOnWinForMode(gameType, tier), gameType);
		}
		public static void AddAmountForTier(int tier, int amount, GameType gameType)
		{
			// Changes the tier's in-memory counter and then persists it; if Save were skipped, the
			// change would live only in memory.
			UserData.pInstance.GetTierInfoForMode(tier, gameType).AddMedals(amount);
			UserData.Save();
		}
		public static void AddExcessMedalsForState(string inState, int inTierNo)
		{
		}  
		#endregion
		#region VALUE UNLOCKED BY MODE
		public static void AddExcessMedalsForMode(GameType inType, int inTierNo)
		{
		}        
		public static void ResetMedalsForMode(int inTierNo, GameType inGameType)
		{
			// Clears only this tier and mode's medals, then saves; the current and total counters
			// in UserData are not touched.
			UserData.pInstance.GetTierInfoForMode(inTierNo, inGameType).ResetMedals();
			UserData.Save();
		}
		public static void ResetMedalsForState(string inState, int inTierNo)
		{
		}		
		#endregion
	}
}
