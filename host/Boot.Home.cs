using System.Collections.Generic;
using SelneRa;
using UnityEngine;

namespace Host
{
	public static partial class Boot
	{
		/// <summary>The home screen's part of the main scene: the UI root's state panels, the menu's background and the
		/// player's marker, the states the menu changes to that hold no logic of their own, the tutorials the code plays
		/// by name, the profile and Facebook button the home screen holds, and the debug consoles.</summary>
		static partial void AddHome(SceneWiring.Scene scene)
		{
			GuiManager gui = Added<GuiManager>(scene);
			if (gui._StatePanels == null)
			{
				Transform anchor = scene.Add<Transform>("Anchor", gui.transform);
				gui._StatePanels = scene.Add<Transform>("StatePanels", anchor);
			}
			scene.Add<Transform>("FailCameraNode");

			UiMainMenu menu = Added<UiMainMenu>(scene);
			// The background and its ground shadow carry their materials.
			menu._BackgroundMesh = scene.Add<MeshRenderer>("BackgroundMesh", menu.transform);
			menu._BackgroundMesh.sharedMaterial = Resources.Load<Material>("mainmenu/Background");
			menu._BottomGroundShadow = scene.Add<MeshRenderer>("BottomGroundShadow", menu.transform);
			menu._BottomGroundShadow.sharedMaterial = Resources.Load<Material>("mainmenu/GroundShadow");

			// The player stands on the home marker, where the aligner puts the player at home too.
			Transform marker = scene.Add<Transform>("PlayerMarker");
			marker.localPosition = new Vector3(0f, 0f, 3f);
			menu._PlayerPosition_9_16 = marker;
			Added<PlayerModelAligner>(scene).playerModelPosRef = marker;

			// The home screen holds the player's profile (on in the scene: it registers, then hides itself) and the
			// Facebook connect button.
			MainScreen home = menu._MainMenu;
			UIPlayerProfile profile = scene.Add<UIPlayerProfile>("PlayerProfile", home.transform);
			profile.isShown = true;
			home._ContainerFB = scene.Add<FacebookConnectButtonHandler>("ContainerFB", home.transform).gameObject;

			// Popups queue up to show one by one on the home screen.
			Added<UserNotifyManager>(scene)._ShowAutoPopup = true;

			// Every tutorial that the code starts or checks by name.
			TutorialManager tutorials = Added<TutorialManager>(scene);
			foreach (string name in TutorialNames)
				tutorials._Tutorials.Add(new Tutorial { name = name });
			// The wait for a bag's timer shows again in the bag tutorial's second pass.
			tutorials.GetTutorial("gacha_wait_for_timer").isRepeatable = true;
			// The third match's ability lesson goes on to the ball it points at.
			tutorials.GetTutorial("ability_start").nextTutorialName = "activate_ability";
			// The sets the onboarding saves on the server as it goes: each names the sets before it and the steps it
			// completes.
			tutorials._TutCompletionTracker = new[]
			{
				Tracker("equip_new_balls3", new string[0], "welcome_msg", "shoot_first_shot", "shoot_first_shot-2",
					"shoot_first_shot-RemindStraightLine", "shoot_second_shot", "curve_intruction-1", "curve_intruction-2",
					"curve_intruction-RemindCurvedLine", "goal_areas", "Congrats"),
				Tracker("observer_shot2-2", new[] { "equip_new_balls3" }, "gacha_slot_instruction_description",
					"unlock_gacha_description", "gacha_open_reward_description", "gacha_click_fisrt_time_description",
					"gacha_show_final_reward_description", "go_to_inventory", "equip_new_balls1", "equip_new_balls2",
					"equip_new_balls3", "exit_inventory", "PlayerNameChange", "TutorialvsBot", "AccuracyTutorial",
					"SpeedTutorial", "CurveTutorial", "draw_back_pvp", "TimeIsRunning", "SwipeUp_PVP", "observer_shot1",
					"observer_shot2-1", "observer_shot2-2", "match_2_end"),
				Tracker("match3_second_shot", new[] { "equip_new_balls3", "observer_shot2-2" }, "gacha_slot_instruction",
					"unlock_gacha", "gacha_open_reward", "gacha_click_fisrt_time", "gacha_show_final_reward",
					"go_to_inventory2", "upgrade_balls1", "upgrade_balls2", "upgrade_balls4", "equip_upgraded_ball",
					"equip_upgraded_ball1", "exit_inventory2", "match3_start", "ability_start", "activate_ability",
					"match3_second_shot"),
				Tracker("GearGachaTut", new[] { "equip_new_balls3", "observer_shot2-2", "match3_second_shot" }, "GearGachaTut"),
				Tracker("Tutorial_Explore", new[] { "equip_new_balls3", "observer_shot2-2", "match3_second_shot", "GearGachaTut" },
					"Tut_GoToLockerRoom", "Tutorial_Explore")
			};

			// The debug consoles register their commands with the console.
			Transform consoles = scene.Add<Transform>("DebugConsoles");
			scene.Add<BallConsole>("BallConsole", consoles);
			scene.Add<BagConsole>("BagConsole", consoles);
			scene.Add<GPGSConsole>("GPGSConsole", consoles);
			scene.Add<WindConsole>("WindConsole", consoles);
			scene.Add<TutorialConsole>("TutorialConsole", consoles);

			// The states that the menu changes to: the arenas (their logic added) and one whose code holds no class of its own.
			BullyFSM fsm = Added<BullyFSM>(scene);
			State<OneVsOneLogic>(scene, fsm, States.OneVsOne);
			State<MatchSelectLogic>(scene, fsm, States.ChallengeFriends);
		}

		static readonly string[] TutorialNames =
		{
			"ability_start", "AccuracyTutorial", "activate_ability", "congrats", "Congrats", "curve_intruction-1",
			"curve_intruction-2", "curve_intruction-RemindCurvedLine", "CurveTutorial", "draw_back_pvp",
			"equip_new_balls1", "equip_new_balls2", "equip_new_balls3", "equip_upgraded_ball", "equip_upgraded_ball1",
			"exit_inventory", "exit_inventory2", "gacha_click_fisrt_time", "gacha_click_fisrt_time_description",
			"gacha_open_reward", "gacha_open_reward_description", "gacha_show_final_reward_description",
			"gacha_show_final_reward", "gacha_slot_instruction", "gacha_slot_instruction_description",
			"gacha_wait_for_timer", "GachaApiWaitTut", "GearGachaTut", "go_to_inventory", "go_to_inventory2",
			"goal_areas", "IsLevelStarted", "match3_second_shot", "match3_start", "match_2_end", "observer_shot1",
			"observer_shot2-1", "observer_shot2-2", "PlayerNameChange", "ReticleInformation", "shoot_first_shot",
			"shoot_first_shot-2", "shoot_first_shot-RemindStraightLine", "shoot_second_shot", "SpeedTutorial",
			"SwipeUp_PVP", "TimeIsRunning", "Tut_GoToLockerRoom", "Tutorial_Explore", "TutorialAcceptHostChallenge",
			"TutorialBend", "TutorialCashWon", "TutorialCollect", "TutorialCollectMorePrizes", "TutorialCurl",
			"TutorialEncourage", "TutorialEquipItem", "TutorialEquipShirt", "TutorialFireBall", "TutorialFKAimCard",
			"TutorialFreezeBall", "TutorialHighlightBagSlot", "TutorialHighlightBagSlot2", "TutorialHighlightBagSlot3",
			"TutorialHighlightBagSlotActivateTimer", "TutorialHighlightBagSlotOpenNow", "TutorialHighlightFirstTier",
			"TutorialHighlightKOT", "TutorialHighlightMiniGame", "TutorialHighlightSaga", "TutorialHighlightvsFriends",
			"TutorialIntroduceGoals", "TutorialIntroduceLockerRoom", "TutorialKeepGoing", "TutorialKick",
			"TutorialLeaveLocker", "TutorialLockerRoom", "TutorialMatchBallClickAccuracy",
			"TutorialMatchBallClickCompletion", "TutorialMatchBallClickScore", "TutorialMultiBall", "TutorialObjective2",
			"TutorialObjectiveCompleted", "TutorialPickBall", "TutorialPickPlayer", "TutorialReplyHostChallenge",
			"TutorialRetake", "TutorialScore", "TutorialShowTime", "TutorialSwipe", "TutorialSwipe_Saga",
			"TutorialTimer", "TutorialvsBot", "TutorialWelcomeGuest", "unlock_gacha", "unlock_gacha_description",
			"upgrade_balls1", "upgrade_balls2", "upgrade_balls4", "WaitTut", "welcome_msg"
		};

		/// <summary>A tutorial set saved under the name: the sets before it, and it, count its steps done.</summary>
		static TutorialManager.TutCompletionTracker Tracker(string name, string[] before, params string[] steps)
		{
			List<string> sets = new List<string>(before);
			sets.Add(name);
			return new TutorialManager.TutCompletionTracker { _TutSetName = name, _CompletedTutSet = sets.ToArray(), _CompletedTuts = steps };
		}

		/// <summary>The scene's object of type T added so far.</summary>
		static T Added<T>(SceneWiring.Scene scene) where T : Component
		{
			foreach (KeyValuePair<Component, int> part in scene.mParts)
				if (part.Key is T)
					return (T)part.Key;
			return null;
		}
	}
}
