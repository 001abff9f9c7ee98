using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRADADEX.WebService;
using Cinemachine;
using GameSparks.Api.Messages;
using SelneRa;
using SelneRa.Gameplay.SpectatorCamera;
using SelneRa.UI;
using TalmeVia.GamePlay.RecapCapture;
using TalmeVia.GamePlay.Transition;
using UnityEngine;

namespace Host
{
	public static partial class Boot
	{
		/// <summary>The versus modes' scene objects: the friends' matches (challenges, banners, the play-with-friends screen),
		/// and the server's pushed messages joined to the game's handlers.</summary>
		static partial void AddVersus(SceneWiring.Scene scene)
		{
			// Friends' matches.
			scene.Add<HostSystem>("HostSystem");
			// Its match logic is the match rig's (no other is made for it).
			scene.Add<PWFModeManager>("PWFModeManager", null, 0);
			BannerNotificationManager banners = scene.Add<BannerNotificationManager>("BannerNotificationManager");
			// The banner leaves the banners' permission as it is when it shows itself.
			scene.Add<UiBannerNotification>("UiBannerNotification", banners.transform).bannerAffiliation = GuiPanel.BannerAffiliation.DoNothing;
			scene.Add<BannerEvents>("BannerEvents");
			scene.Add<BuddyChallengePopup>("BuddyChallengePopup");
			AddPlayWithFriends(scene);
			AddTurnBasedRig(scene);

			// The mode picker (Play with the debug "SHOW STAGES" setting): a button for each versus state that starts its
			// own match, and Back.
			UIModeSelect picker = scene.Add<UIModeSelect>("UIModeSelect");
			foreach (string mode in new[] { States.TurnBased, "TurnbasedTargetShooting" })
				scene.Add<UIButton>(mode, picker.transform).onClick.Add(new EventDelegate(() => picker.OnModeSelect(mode)));
			scene.Add<UIButton>("Back", picker.transform).onClick.Add(new EventDelegate(picker.OnClickBack));

			// Banners may show over the menus: the home screen and the bottom bar.
			foreach (GuiPanel menu in Resources.FindObjectsOfTypeAll<GuiPanel>())
				if (menu is MainScreen || menu is UiBottomBar)
					menu.bannerAffiliation = GuiPanel.BannerAffiliation.CanShow;

			ScriptMessage.Listener = OnServerMessage;
		}

		/// <summary>
		/// What a turn-based match adds to the match rig: the spectator camera beside the main camera, the camera that
		/// follows the kicked ball (a Cinemachine brain and virtual camera), the approach and slow-motion cameras, the goal
		/// recap, the match HUDs, the emoji panel and the tactic cards; and the references the turn-based states hand to
		/// their match managers (the match logic is the rig's).
		/// </summary>
		static void AddTurnBasedRig(SceneWiring.Scene scene)
		{
			Transform cameras = scene.Add<Transform>("Cameras");
			foreach (FieldCameraController fieldCamera in Resources.FindObjectsOfTypeAll<FieldCameraController>())
				fieldCamera.transform.SetParent(cameras, false);
			PlayerPerspectiveSpectatorCamera spectator = scene.Add<PlayerPerspectiveSpectatorCamera>("SpectatorCamera", cameras);
			Set(spectator, "mOriginalParent", cameras);

			CinemachineBrain brain = scene.Add<CinemachineBrain>("PlayerCamera", cameras);
			brain.gameObject.SetActive(false);
			CinemachineVirtualCamera followCamera = scene.Add<CinemachineVirtualCamera>("PlayerVirtualCamera", cameras);
			scene.Add<CinemachineTransposer>("Transposer", followCamera.transform);

			// The transitions' object with the slow-motion rigs round the goal, shared with the goal's replay.
			TurnbasedTransition transition = SlowMotionCameras(scene);
			// The approach camera under its animated rig, which is put away with the camera after the approach.
			transition._ApproachAnimator = scene.Add<Animator>("Approach", transition.transform);
			transition._ApproachTransitionParent = transition._ApproachAnimator.gameObject;
			transition._ApproachTransitionParent.SetActive(false);
			// The approach camera's moves: one a kick, entered as its KickState is set.
			RuntimeAnimatorController approach = transition._ApproachAnimator.runtimeAnimatorController = new RuntimeAnimatorController();
			foreach (PlayerState kick in Enum.GetValues(typeof(PlayerState)))
			{
				approach.states.Add(new RuntimeAnimatorController.State { name = kick.ToString(), length = 1.5f });
				approach.transitions.Add(new RuntimeAnimatorController.Transition { to = kick.ToString(), parameter = "KickState", threshold = (int)kick });
			}
			transition._ApproachTransitionCam = scene.Add<Camera>("ApproachCamera", transition._ApproachTransitionParent.transform);
			transition._BallRenderer = scene.Add<MeshRenderer>("ApproachBall", transition._ApproachTransitionParent.transform);
			transition._SlowMotionCamera = scene.Add<Camera>("SlowMotionCamera", transition.transform);

			// The keeper's body and the defenders (cloned from their templates) are seen by both players.
			foreach (GoalieBody keeper in Resources.FindObjectsOfTypeAll<GoalieBody>())
				keeper.gameObject.AddComponent<CGPhotonView>();
			// A defender picked by an opponent's card reacts through its observer.
			foreach (Defender defender in Resources.FindObjectsOfTypeAll<Defender>())
			{
				defender._PlayerModel.gameObject.AddComponent<CGPhotonView>();
				defender.gameObject.AddComponent<TalmeVia.GamePlay.ViewObserver.BradadexDefenderObserver>();
			}

			GoalRecap recap = GoalReplay(scene);

			// The UI's camera, which places the HUD's hand over the ball.
			scene.Add<Camera>("UICamera").gameObject.AddComponent<UICamera>();
			UITurnbased hud = scene.Add<UITurnbased>("UITurnbased");
			hud.bannerAffiliation = GuiPanel.BannerAffiliation.DontShow;
			// The turn transition slides in and stays until it slides out; the result shows at the end.
			hud._Animator = scene.Add<Animator>("Animator", hud.transform);
			RuntimeAnimatorController turns = hud._Animator.runtimeAnimatorController = new RuntimeAnimatorController();
			turns.animationClips = new[] { new AnimationClip { name = "Transition_In", length = 0.5f }, new AnimationClip { name = "Transition_Out", length = 0.5f } };
			foreach (string state in new[] { "Idle", "Transition_In", "Transition_Out", "YouWin", "YouLose" })
				turns.states.Add(new RuntimeAnimatorController.State { name = state, length = 0.5f });
			foreach (string[] move in new[] { new[] { "Trans_In", "Transition_In" }, new[] { "Trans_Out", "Transition_Out" }, new[] { "YouWin", "YouWin" }, new[] { "YouLose", "YouLose" } })
				turns.transitions.Add(new RuntimeAnimatorController.Transition { to = move[1], parameter = move[0] });
			turns.transitions.Add(new RuntimeAnimatorController.Transition { from = "Transition_Out", to = "Idle", atEnd = true });
			// What a shot's end says (keys of the texts, one picked at random).
			hud._GoalAlternateStrs = new[] { "turn_goal" };
			hud._MissAlternateStrs = new[] { "turn_missed" };
			hud._MissAlternateStrsForDefender = new[] { "turn_saved" };
			// What the players say (an emoji or a quick message) shows over each one's picture.
			hud._PlayerEmoji = Widget(scene, "PlayerEmoji", hud.transform);
			hud._PlayerChatMessage = Widget(scene, "PlayerChatMessage", hud.transform);
			hud._OpponentEmoji = Widget(scene, "OpponentEmoji", hud.transform);
			hud._OpponentChatMessage = Widget(scene, "OpponentChatMessage", hud.transform);
			// The players' connection marks, each its own.
			hud._NoInternetConnectionIndicator = scene.Add<UIHUDPlayerReachabilityIndicator>("NoInternet", hud.transform);
			hud._WaitingForOpponentIndicator = scene.Add<UIHUDPlayerReachabilityIndicator>("WaitingForOpponent", hud.transform);
			hud._PlayerInfo = new UITurnbased.UITurnbasedPlayerInfo();
			hud._PlayerInfo._PlayerReachability = scene.Add<UIHUDPlayerReachabilityIndicator>("PlayerReachability", hud.transform);
			hud._OpponentInfo = new UITurnbased.UITurnbasedPlayerInfo();
			hud._OpponentInfo._PlayerReachability = scene.Add<UIHUDPlayerReachabilityIndicator>("OpponentReachability", hud.transform);
			hud._LoadOutsUI = LoadOuts(scene, hud.transform);
			// The emoji picker: the emojis and the quick messages, each cloned from its template.
			UIEmojiPanel emojiPanel = scene.Add<UIEmojiPanel>("UIEmojiPanel");
			UiEmoji emojis = hud._UIEmoji = scene.Add<UiEmoji>("Emojis", emojiPanel.transform);
			emojis._EmojiGrid = scene.Add<UIGrid>("EmojiGrid", emojis.transform);
			emojis._EmojiTemplate = WidgetTemplate(scene, "EmojiTemplate", emojis._EmojiGrid.transform);
			emojis._ChatButtonGrid = scene.Add<UIGrid>("ChatGrid", emojis.transform);
			emojis._ChatButtonTemplate = WidgetTemplate(scene, "ChatTemplate", emojis._ChatButtonGrid.transform);
			Set(emojiPanel, "mEmojiRoot", emojis._EmojiGrid.transform);
			Set(emojiPanel, "mChatMessageRoot", emojis._ChatButtonGrid.transform);
			// The ball the menus show beside the avatar, which the pre-match screen puts away.
			Transform ballStand = scene.Add<Transform>("MannequinBall");
			foreach (Mannequin mannequin in Resources.FindObjectsOfTypeAll<Mannequin>())
				mannequin._BallRenderer = scene.Add<MeshRenderer>("Ball", ballStand);
			// The home screen's bag slot strip, which learns of the bag a match result brings: its slots left to right,
			// each tapped through the strip.
			foreach (MainScreen home in Resources.FindObjectsOfTypeAll<MainScreen>())
			{
				UIBagSlotContainer strip = scene.Add<UIBagSlotContainer>("BagSlots", home.transform);
				for (int i = 0; i < UIBagSlotContainer._NumberOfBagSlots; i++)
					strip._BagSlots[i] = BagSlot(scene, strip, i);
			}
			// The bag tutorial beside the gacha manager, which the post-match screen tells the match's outcome.
			foreach (GachaManager gacha in Resources.FindObjectsOfTypeAll<GachaManager>())
				gacha.gameObject.AddComponent<GachaTutorial>();
			// A real-time match's HUD: the clock, the two players by score, the power-ups and "time's up".
			UiHudOneVsOne realTime = scene.Add<UiHudOneVsOne>("UiHudOneVsOne");
			realTime.bannerAffiliation = GuiPanel.BannerAffiliation.DontShow;
			realTime._PlayerNames = new[] { scene.Add<UILabel>("Name1", realTime.transform), scene.Add<UILabel>("Name2", realTime.transform) };
			realTime._PlayerScores = new[] { scene.Add<UILabel>("Score1", realTime.transform), scene.Add<UILabel>("Score2", realTime.transform) };
			// The tactic cards: the manager, and the panel of the three cards the server draws for the player watching.
			scene.Add<AudibleManager>("AudibleManager", null, 3);
			TalmeVia.UI.Audibles.UIAudible cards = scene.Add<TalmeVia.UI.Audibles.UIAudible>("UIAudible");
			cards.bannerAffiliation = GuiPanel.BannerAffiliation.DontShow;
			TalmeVia.UI.Audibles.Audible first = Card(scene, cards.transform, 1);
			Set(cards, "mAudibles", new[] { first, Card(scene, cards.transform, 2), Card(scene, cards.transform, 3) });
			// The onboarding's second watched shot points at the first card, which plays its highlight.
			Added<TutorialManager>(scene).GetTutorial("observer_shot2-2").target = first.GetComponent<BoxCollider>();
			first.gameObject.AddComponent<AnimatorEvents>();

			TurnBasedReferences references = new TurnBasedReferences();
			references._Hud = hud;
			references._TurnbasedTransition = transition;
			references._GoalRecap = recap;
			references._CinemachineCamSettings = new TurnbasedCinemachineCameraSettings();
			Set(references, "mPlayerCineMachineBrain", brain);
			Set(references, "mPlayerVirtualCamera", followCamera);
			foreach (TurnBasedStateLogic state in Resources.FindObjectsOfTypeAll<TurnBasedStateLogic>())
				state._References = references;
			// Target shooting plays its own match: free kicks at floating targets on the national stage.
			references._TempMatch = Resources.Load<MatchData>("targetshooting/TargetShooting");
			references._TempMatch.scenarios = Resources.LoadAll<ScenarioData>("targetshooting/scenarios").ToList();
			foreach (TurnbasedTargetShootingLogic state in Resources.FindObjectsOfTypeAll<TurnbasedTargetShootingLogic>())
			{
				state._References = references;
				Set(state, "mPlayerCineMachineBrain", brain);
				Set(state, "mPlayerVirtualCamera", followCamera);
			}
		}

		/// <summary>A bag slot: its collider and button, and the bag that drops in, moved by its animator's node.</summary>
		static UIBagSlot BagSlot(SceneWiring.Scene scene, UIBagSlotContainer strip, int index)
		{
			UIBagSlot slot = scene.Add<UIBagSlot>("BagSlot" + (index + 1), strip.transform, 3);
			slot.gameObject.AddComponent<BoxCollider>();
			slot.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => strip.OnBagClicked(slot)));
			Transform drop = scene.Add<Transform>("GachaShow", slot.transform);
			drop.gameObject.SetActive(false);
			Animator animator = scene.Add<Animator>("Animator", drop);
			animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Bagjumping_in" } } };
			animator.runtimeAnimatorController.states.Add(new RuntimeAnimatorController.State { name = "Bagjumping_in", length = 1f });
			animator.runtimeAnimatorController.states.Add(new RuntimeAnimatorController.State { name = "Idle", length = 1f, loop = true });
			animator.runtimeAnimatorController.transitions.Add(new RuntimeAnimatorController.Transition { from = "Bagjumping_in", to = "Idle", atEnd = true });
			Inspector(slot, "mGachaShowAnimator", animator);
			Inspector(slot, "mGachaAnimationTexture", scene.Add<UITexture>("GachaTexture", animator.transform));
			return slot;
		}

		/// <summary>The loadout strip before a kick: a ball a loadout slot (with its rarity badge), the ability's mana bars
		/// with their multiplier labels, and the ball's stats.</summary>
		static TalmeVia.UI.BallLoadOuts.UIBallLoadOuts LoadOuts(SceneWiring.Scene scene, Transform hud)
		{
			TalmeVia.UI.BallLoadOuts.UIBallLoadOuts loadOuts = scene.Add<TalmeVia.UI.BallLoadOuts.UIBallLoadOuts>("LoadOuts", hud);
			UIGrid grid = scene.Add<UIGrid>("Balls", loadOuts.transform);
			Set(loadOuts, "mBallGrid", grid);
			LoudOutBallBadge badges = scene.Add<LoudOutBallBadge>("Badges", loadOuts.transform);
			Set(loadOuts, "mLoudOutBallBadge", badges);
			TalmeVia.UI.BallLoadOuts.BallTemplate[] balls = new TalmeVia.UI.BallLoadOuts.BallTemplate[5];
			badges._LoudOuts = new TalmeVia.UI.BallLoadOuts.LoudOut[balls.Length];
			for (int i = 0; i < balls.Length; i++)
			{
				balls[i] = scene.Add<TalmeVia.UI.BallLoadOuts.BallTemplate>("Ball" + i, grid.transform);
				balls[i]._Id = i;
				// (The touch area sits under the ball's button, two levels below the ball, where the ability lesson finds it.)
				scene.Add<BoxCollider>("Touch", scene.Add<Transform>("Button", balls[i].transform));
				badges._LoudOuts[i]._BallTemplate = balls[i];
				badges._LoudOuts[i]._BadgeBkg = scene.Add<UISprite>("Badge", balls[i].transform);
				badges._LoudOuts[i]._BadgeLevel = scene.Add<UILabel>("Level", badges._LoudOuts[i]._BadgeBkg.transform);
			}
			Set(loadOuts, "mLoadOuts", balls);
			Anim3D slide = scene.Add<Anim3D>("Slide", loadOuts.transform);
			slide._Anims = new List<AnimBase> { new AnimBase { _Name = "In" }, new AnimBase { _Name = "Out" } };
			Set(loadOuts, "mAnim", slide);
			foreach (string stat in new[] { "mLblBallSpeed", "mLblBallCurve", "mLblBallAccuracy" })
			{
				CGWidget label = scene.Add<CGWidget>(stat, loadOuts.transform);
				label._Label = scene.Add<UILabel>("Label", label.transform);
				Set(loadOuts, stat, label);
			}
			UIAbilityProgressTracker mana = scene.Add<UIAbilityProgressTracker>("Mana", loadOuts.transform);
			Set(mana, "mAbiltyProgressBar", new[] { scene.Add<UIProgressBar>("Bar1", mana.transform), scene.Add<UIProgressBar>("Bar2", mana.transform), scene.Add<UIProgressBar>("Bar3", mana.transform) });
			Set(loadOuts, "mUIAbilityProgressTracker", mana);
			return loadOuts;
		}

		static TalmeVia.UI.Audibles.Audible Card(SceneWiring.Scene scene, Transform panel, int number)
		{
			TalmeVia.UI.Audibles.Audible card = scene.Add<TalmeVia.UI.Audibles.Audible>("Card" + number, panel);
			card.gameObject.AddComponent<BoxCollider>();
			return card;
		}

		/// <summary>A widget with its label and sprite.</summary>
		static CGWidget Widget(SceneWiring.Scene scene, string name, Transform parent)
		{
			CGWidget widget = scene.Add<CGWidget>(name, parent);
			widget._Label = scene.Add<UILabel>("Label", widget.transform);
			widget._Sprite = scene.Add<UISprite>("Sprite", widget.transform);
			return widget;
		}

		/// <summary>A row template that a grid clones: a widget with its label and sprite, kept off.</summary>
		static GameObject WidgetTemplate(SceneWiring.Scene scene, string name, Transform parent)
		{
			GameObject template = Widget(scene, name, parent).gameObject;
			template.SetActive(false);
			return template;
		}

		/// <summary>An inspector value of a field the class keeps to itself.</summary>
		static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		/// <summary>The play-with-friends screen: its challenges list (the inbox tab) with the row template that the list
		/// clones.</summary>
		static void AddPlayWithFriends(SceneWiring.Scene scene)
		{
			UiPlayWithFriends screen = scene.Add<UiPlayWithFriends>("UiPlayWithFriends");
			UiChallenges challenges = screen._ChallengesUI = scene.Add<UiChallenges>("Challenges", screen.transform);
			challenges._Grid = scene.Add<UIGrid>("Grid", challenges.transform);
			challenges._ChallengeNotification = scene.Add<CGWidget>("ChallengeNotification", challenges.transform);
			challenges._ChallengeNotification._Label = scene.Add<UILabel>("Count", challenges._ChallengeNotification.transform);
			UiChallengesMenu menu = challenges._ChallengesMenu = scene.Add<UiChallengesMenu>("ChallengesMenu", challenges.transform);
			menu._ChallengesUI = challenges;
			menu._Grid = challenges._Grid;

			// A row: its texts, its picture, and its buttons (the reminder button in a group of its own, which the row
			// switches as a whole).
			UiChallengeItem row = scene.Add<UiChallengeItem>("ChallengeItem", challenges.transform);
			menu._TemplateWidget = row.gameObject;
			row.gameObject.AddComponent<CGWidget>();
			row._ChallengeContainer = scene.Add<Transform>("Container", row.transform).gameObject;
			Transform container = row._ChallengeContainer.transform;
			row._WidgetDetails = scene.Add<Transform>("Details", container).gameObject;
			Transform details = row._WidgetDetails.transform;
			row._ChallengeText = scene.Add<UILabel>("ChallengeText", details);
			row._ExpiryTimeText = scene.Add<UILabel>("ExpiryTime", details);
			row._PrizeText = scene.Add<UILabel>("Prize", details);
			row._RefundText = scene.Add<UILabel>("Refund", details);
			row._ProfilePic = scene.Add<UIProfilePicture2D>("ProfilePic", details);
			row._CountryIcon = scene.Add<UITexture>("Country", details);
			row._ResultsBG = scene.Add<UISprite>("ResultsBG", details);
			row._ReplyBtn = scene.Add<UIButton>("Reply", details);
			row._ResultBtn = scene.Add<UIButton>("Result", details);
			row._OkayBtn = scene.Add<UIButton>("Okay", details);
			row._NudgeBtn = scene.Add<UIButton>("Nudge", scene.Add<Transform>("NudgeGroup", details));
			row._NudgeText = scene.Add<UILabel>("NudgeText", details);
			row._AwaitingResponse = scene.Add<UILabel>("AwaitingResponse", container);
		}

		/// <summary>The game's handler of each kind of message the server pushes (by its extCode).</summary>
		static readonly Dictionary<string, IRequest> sMessageHandlers = new Dictionary<string, IRequest>
		{
			{ "BuddyOnlineMessage", new BuddyOnlineMessage() },
			{ "BuddyRequest", new BuddyRequest() },
			{ "AcceptBuddyRequest", new AcceptBuddyRequest() },
			{ "BuddyChallengeMessage", new BuddyChallengeMessage() },
		};

		/// <summary>Hands a pushed message to its handler; a challenge the buddy accepted (the room of the match) starts the
		/// friends' match.</summary>
		static void OnServerMessage(ScriptMessage message)
		{
			IRequest handler;
			if (message.ExtCode == "BuddyChallengeAccepted")
			{
				if (PlayWithFriendsStateLogic.pInstance != null)
					PlayWithFriendsStateLogic.pInstance.InitMatch(message);
			}
			else if (message.ExtCode != null && sMessageHandlers.TryGetValue(message.ExtCode, out handler))
				handler.HandleRequest(message);
			else
				Debug.LogWarning("A server message nothing handles: " + message.ExtCode);
		}
	}
}
