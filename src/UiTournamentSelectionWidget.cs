/*
 * Fills one tournament entry in a selection list. Init writes the reward, fee, duration, player
 * count, medal gains and losses, and the player's win and loss counts. It also decides whether the
 * entry shows as locked and starts async loads of the trophy and stage textures. The lock depends
 * on either the player's medal total or their league's position in a configured list. Separate
 * calls set the bag reward progress on the widget's own bar or on the shared bag progress panel.
 * Clicking forwards the stored tournament to Init's callback, and the end of the unlock animation
 * hands off to the selection screen.
 */
using UnityEngine;
using System.Collections.Generic;
using SelneRa;
using SelneRa.SoccerHeroes.UI;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using SelneRa.SoccerHeroes.UI.Bag;

public class UiTournamentSelectionWidget : MonoBehaviour {
	public UITexture _Trophy;
	public UITexture _StageIcon;
	public UILabel _TournamentName;
	public UILabel _Reward;
	public UILabel _Fee;
	public UILabel _WinMedalCount;
	public UILabel _LoseMedalCount;
	public UILabel _Duration;
	public UILabel _PlayersCount;
	public UILabel _MedalsRequired;
	public UILabel _RequiredLeagueName;
    public UILabel _LeagueWonCount;
    public UILabel _LeagueLoseCount;
	public GameObject _LockedTier;
	public GameObject _MedalsUnlockType;
	public GameObject _LeagueUnlockType;
	public UiStageBagProgressScreen _BagProgressTemplate; //generic bag progress panel used to show progress
	public UITexture _BagTexture; //bag icon beside medals progress
	public UILabel _MedalStats; //n/X for the medals progress
	public UIProgressBar _MedalProgress; //visual bar to show the progress
	public Anim3D _TournamentUnlockAnim;
	public Anim3D _BagAnim;
	[HideInInspector]
	public int _Id = -1;
	[HideInInspector]
	public GameType? _GameType;

	/// <summary>
	/// Prefix for a per-tournament user-data key; while a medal-unlocked tournament lacks this key,
	/// its lock overlay stays shown.
	/// </summary>
	public const string TOURNAMENT_UNLOCK_ANIM = "PlayedTourneyUnlockAnim_";

	private CGTournamentsList.CGTournament mTournamentInfo;
	private System.Action<CGTournamentsList.CGTournament> OnSelected;

	public void Init(CGTournamentsList.CGTournament tournament, System.Action<CGTournamentsList.CGTournament> onSelectedCallback) {
		// League names come from config as a semicolon list, and the player's league position in
		// that list is compared with the tournament's unlock value.
		string sLeaguesStr = GameDataConfig.GetString ("LeagueNames", "Beginner;Novice");
		System.Collections.Generic.List<string> leaguesList = new System.Collections.Generic.List<string> (sLeaguesStr.Split (';'));

		mTournamentInfo = tournament;
		OnSelected = onSelectedCallback;
		_Reward.text = Utilities.GetNumInUSFormat (tournament._WinnerAmount);
		_Fee.text = Utilities.GetNumInUSFormat (tournament._BetAmount);
		_Duration.text = tournament._PlayDuration + " s";
		_PlayersCount.text = tournament._PlayersCount.ToString ();
		_WinMedalCount.text = tournament.pWinMedals.ToString ();
		_LoseMedalCount.text = "-" + tournament.pLoseMedals.ToString ();
		_TournamentName.text = Localization.Get(tournament._Name);
        if (UserData.pInstance.TournamentsWon.ContainsKey(tournament._TournamentID.ToString()))
        {
            _LeagueWonCount.text = "W: " + UserData.pInstance.TournamentsWon[tournament._TournamentID];
        }
        else
        {
            _LeagueWonCount.text = "W: 0";
        }
        if(UserData.pInstance.TournamentsLost.ContainsKey(tournament._TournamentID.ToString()))
        {
            _LeagueLoseCount.text = "L: " + UserData.pInstance.TournamentsLost[tournament._TournamentID];
        }
        else
        {
            _LeagueLoseCount.text = "L: 0";
        }

		if (tournament._UnlockType == CGTournamentsList.CGTournament.UnlockType.MEDAL)
        {
			// Medals still needed, floored at 0; for example an unlock value of 50 gives 0 with 60
			// medals and 20 with 30 medals.
			int required = tournament.pUnlockValue - MedalSystemManager.GetPlayersTotalMedals();
			required = required < 0 ? 0 : required;

            if (MedalSystemManager._OverrideMedalsCountForMode)
                _LockedTier.SetActive(false);
            else
            {
                // With enough medals the lock still stays up until the unlock animation key
                // exists; OnTourneyUnlockAnimDone is what later hides it.
                _LockedTier.SetActive(required > 0 || (!UserData.HasKey(TOURNAMENT_UNLOCK_ANIM + tournament._TournamentID)));

                //update TournamentsWon so that data is not missing in case a tournament becomes locked because of pUnlockValue change
                if (!UserData.pInstance.TournamentsWon.ContainsKey(tournament._TournamentID) && required <= 0)
                    UserData.pInstance.TournamentsWon.Add(tournament._TournamentID, 0);
            }
			
			_MedalsUnlockType.SetActive(true);
			_LeagueUnlockType.SetActive(false);
			_MedalsRequired.text = Localization.Get ("win_more") + " " + required;
		} 
		else
		{
			// FindIndex returns -1 when the player's zone is not in the list, which is below any
			// unlock value of 0 or more and keeps the tier locked.
			int personLeagueIndex = leaguesList.FindIndex(names => names == UserData.pInstance.Zone);
			_LockedTier.SetActive(personLeagueIndex < tournament.pUnlockValue);
			_MedalsUnlockType.SetActive(false);
			_LeagueUnlockType.SetActive(true);
			_RequiredLeagueName.text = "You need to be in " + leaguesList[tournament.pUnlockValue];
		}

		// Both textures load asynchronously; the callbacks assign them or log the failing URL.
		ResourceManager.Load ("tournamentsettings/" + tournament._TournamentID, OnTrophyTextureLoaded, ResourceManager.ResourceType.Object);
		ResourceManager.Load (tournament._IconPath, OnStageTextureLoaded, ResourceManager.ResourceType.Object);
	}

	public void ShowBagProgress(int inTier, GameType inGameType, string inBagId)
    {
        _BagAnim.Play("Pump");

        _BagProgressTemplate.ShowProgressScreenFor(inTier, inGameType, inBagId, false);
    }

    public void SetBagProgress(int inTier, GameType inType) {
		int medalsWon =  MedalSystemManager.GetAmountWonForTier(inTier, inType);
		int medalsForBag = MedalSystemManager.GetRequiredAmountToUnlockBagForTier(inTier, inType);
		// Won medals are capped at the requirement, so 7 won of 5 shows 5/5 and a full bar; a
		// requirement of 0 shows an empty bar instead of dividing by zero.
		medalsWon = medalsWon > medalsForBag? medalsForBag : medalsWon;
		string progress = medalsWon + "/" + medalsForBag;
		_MedalStats.text = progress;
		string bagId = UserData.pInstance.GetTierBagForMode(inTier, inType).ID;
		_BagTexture.mainTexture = UIBagController.GetBagTextureFor(bagId);
		if (medalsForBag > 0) {
			float progressValue = (float)medalsWon / (float)medalsForBag;
			_MedalProgress.value = progressValue;
		} else {
			_MedalProgress.value = 0;
		}
	}

    /// <summary>
    /// Same calculation as SetBagProgress, but writes the text, bar value and bag texture into the
    /// shared progress panel and passes it the capped medal count.
    /// </summary>
    public void SetBagProgressForAnimator(int inTier, GameType inType)
    {
        int medalsWon = MedalSystemManager.GetAmountWonForTier(inTier, inType);
        int medalsForBag = MedalSystemManager.GetRequiredAmountToUnlockBagForTier(inTier, inType);
        medalsWon = medalsWon > medalsForBag ? medalsForBag : medalsWon;
        string progress = medalsWon + "/" + medalsForBag;
        _BagProgressTemplate._ProgressLbl.text = progress;
        if (medalsForBag > 0)
        {
            float progressValue = (float)medalsWon / (float)medalsForBag;
            _BagProgressTemplate._ProgressTweener.value = progressValue;
        }
        else
        {
            _BagProgressTemplate._ProgressTweener.value = 0;
        }
        string bagId = UserData.pInstance.GetTierBagForMode(inTier, inType).ID;
        _BagProgressTemplate._BagTexture.mainTexture = UIBagController.GetBagTextureFor(bagId);

        _BagProgressTemplate.SetCurrentMedals(medalsWon, inTier);
    }

    public void SetBagTexture(int inTier, GameType inType) {
		// Bag textures are left unchanged in the WithFriends game type.
		if (KOTournamentManager.CurrentGameType != GameType.WithFriends) {
			string bagId = UserData.pInstance.GetTierBagForMode (inTier, inType).ID;
			var texture = UIBagController.GetBagTextureFor (bagId);
			_BagTexture.mainTexture = texture;
			_BagProgressTemplate._BagTexture.mainTexture = texture;
		}
	}

	private void OnTrophyTextureLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData) {
		if (inEvent == ResourceEvent.COMPLETE) {
			Texture loadedTexture = inObject as Texture;
			_Trophy.mainTexture = loadedTexture;
		} else if (inEvent == ResourceEvent.ERROR) {
			Debug.LogError ("Error loading Texture :" + inURL);
		}
	}

	private void OnStageTextureLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData) {
		if (inEvent == ResourceEvent.COMPLETE) {
			Texture loadedTexture = inObject as Texture;
			_StageIcon.mainTexture = loadedTexture;
		} else if (inEvent == ResourceEvent.ERROR) {
			Debug.LogError ("Error loading Texture :" + inURL);
		}
	}

	public void OnClicked() {
		if (OnSelected != null) {
			OnSelected (mTournamentInfo);
		}
	}

	public void PlayTierUnlockedAnimation() {
		if (_TournamentUnlockAnim != null) {
			_TournamentUnlockAnim.Play ("Show");
		}
	}

	/// <summary>
	/// Runs when the unlock animation ends: hides the lock, then after 0.4 seconds asks the
	/// selection screen to look for further tournament unlock animations.
	/// </summary>
	public void OnTourneyUnlockAnimDone(Anim3D inAnim, string inName) {
		_LockedTier.SetActive (false);
		StartCoroutine (TriggerCheckForTierAnimations());
	}

	private System.Collections.IEnumerator TriggerCheckForTierAnimations() {
		yield return new WaitForSeconds (0.4f);
		UiTournamentSelection.Instance.CheckForTourneyUnlockAnimations ();
	}

	/// <summary>
	/// Unloads resources under the tournamentsettings path and the stage icon path that Init loaded
	/// from.
	/// </summary>
	public void Unload() {
		ResourceManager.Unload ("tournamentsettings", false, true);
		ResourceManager.Unload (mTournamentInfo._IconPath, false, true);
	}
}
