/*
 * Defines the JSON-serialized player profile shared by the local and remote player classes:
 * identity, stats, equipped items, buddies, the open publicData dictionary and the loadout.
 * Identity fields have private setters and change through the Set methods, while stats are freely
 * settable. SetArenaTier raises the _NewArenaUnlocked flag for the main menu's unlock notice, and
 * pHasBuddies derives buddy presence from buddy statuses.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRADADEX {
	[Serializable]
	public class PlayerData {
		[JsonProperty] public string playerId { get; private set; }
		[JsonProperty] public string buddyCode { get; private set; }
		[JsonProperty] public string displayName { get; private set; }
		[JsonProperty] public string countryCode { get; private set; }
		[JsonProperty] public string language { get; private set; }
		[JsonProperty] public int medals { get; set; }
		[JsonProperty] public int level { get; set; }
		[JsonProperty] public int arenaTier { get; private set; }
		[JsonProperty] public bool isMale { get; set; }
		[JsonProperty] public bool? useFBAvatar{ get; set; }

		[JsonProperty]
		public Dictionary<WebService.GameItem.ItemType, string> equippedItems { get; set; }

		[JsonProperty] public Dictionary<string, GSBuddyData> buddies { get; set; }

		[JsonProperty] public int maxTierReached { get; set; }
		[JsonProperty] public int totalMedalsEarned { get; set; }
		[JsonProperty] public int totalMatches { get; set; }
		[JsonProperty] public int totalMatchesWon { get; set; }
		[JsonProperty] public int totalGoals { get; set; }
		[JsonProperty] public int totalGoalsBlocked { get; set; }
		[JsonProperty] public int highestScore { get; set; }
		[JsonProperty] public int totalShots { get; set; }
		/// <summary>
		/// Virtual and not serialized; LocalPlayerData overrides it with a count derived from its
		/// inventory.
		/// </summary>
		[JsonIgnore] public virtual int totalBallsUnlocked { get; set; }

		[JsonProperty] public Dictionary<string, System.Object> publicData { get; set; }
		[JsonProperty] public string[] loadout { get; set; }
		[JsonProperty] public string lastUploadId { get; protected set; }
		public void SetPlayerLanguage(string language) {
			this.language = language;
		}

		/// <summary>
		/// Does nothing when the tier is unchanged. With showTierDetail, the main menu's unlock
		/// notice is queued and _NewArenaUnlocked is set before the new tier is stored; without it
		/// only the tier changes.
		/// </summary>
		public void SetArenaTier(int newTier, bool showTierDetail) {
			if (arenaTier != newTier) {
				if (showTierDetail) {
					SelneRa.UserNotifyManager.pInstance.AddUserNotifyActionList(GuiSingleton<UiMainMenu>.Instance._MainMenu.ShowArenaUnlockWithNotify, 200);
					_NewArenaUnlocked = true;
				}
				arenaTier = newTier;
			}
		}

		public bool _NewArenaUnlocked { get; protected set; }
		/// <summary>
		/// True once any buddy has status Pending or Approved; null or empty buddies, or only other
		/// statuses, give false.
		/// </summary>
		public bool pHasBuddies {
			get {
				bool hasBuddies = false;
				if (buddies != null && buddies.Count > 0) {
					foreach (KeyValuePair<string, GSBuddyData> pair in buddies) {
						if (pair.Value.status == "Pending" || pair.Value.status == "Approved") {
							hasBuddies = true;
							break;
						}
					}
				}
				return hasBuddies;
			}
		}
		public void SetArenaUnlockStatus(bool isArenaUnlocked) {
			_NewArenaUnlocked = isArenaUnlocked;
		}

		public void SetDisplayName(string displayName) {
			this.displayName = displayName;
		}

		public void SetCountryCode(string countryCode) {
			this.countryCode = countryCode;
		}

		public void SetLastUploadId(string lastUploadId) {
			this.lastUploadId = lastUploadId;
		}
	}

	/// <summary>
	/// Profile of another player; apart from buddyStatus, its extra members get values only through
	/// deserialization, since their setters are private.
	/// </summary>
	[Serializable]
	public class RemotePlayerData: PlayerData {
		[JsonProperty] public string buddyStatus { get; set; }
		[JsonProperty] public string status      { get; private set; }

		[JsonProperty]
		public bool isOnline { get; private set; }

		[JsonProperty] public long lastSeen { get; private set; }

		[JsonProperty]
		public string facebookId { get; private set; }
	}
}
