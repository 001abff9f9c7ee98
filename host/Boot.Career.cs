using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The career's part of the main scene: the map (quests, stages and their level slots, the map's panel and bars)
	/// and the match rig that single-player (and later the versus modes) play on.
	/// </summary>
	public static partial class Boot
	{
		static partial void AddCareer(SceneWiring.Scene scene)
		{
			StatePanels(scene);
			Shared<Data>(scene, "Data");
			QuestManager quests = Shared<QuestManager>(scene, "QuestManager");
			Shared<FreeKickManager>(scene, "FreeKickManager");
			// Every collectible is the same blank item (it is named after its type when placed); its icon is the sprite of its name.
			quests._QuestItemBundlePaths = System.Enum.GetValues(typeof(CollectibleType)).Cast<CollectibleType>().Where(t => t != CollectibleType.NONE)
				.Select(t => new QuestItemBundlePath { _Type = t, _BundlePath = "collectibles/Collectible", _IconPath = t.ToString() }).ToList();

			CareerMapLogic mapLogic = Part<CareerMapLogic>(scene);
			mapLogic._CareerMap = CareerMapWithStages(scene);
			mapLogic.careerMapPanel = scene.Add<CareerMapPanel>("CareerMapPanel");
			// The map's bar, shown and hidden with the map; inside it the map's buttons (lives, free rewards, modes), shown
			// with it. They load the buy-lives panel when the lives button is first pressed.
			mapLogic._CareerMapHud = scene.Add<UICareerHud>("UICareerHud");
			CareerMapHUD buttons = scene.Add<CareerMapHUD>("CareerMapHUD", mapLogic._CareerMapHud.transform);
			buttons.isShown = true;
			// The free kick button, with the collider an NGUI button takes its taps on (switched off while it is disabled).
			buttons._FreekKickBtn = scene.Add<CGWidget>("FreeKickButton", buttons.transform);
			buttons._FreekKickBtn.gameObject.AddComponent<BoxCollider>();
			// Its "ready" highlight, on the bar (no animations of its own).
			buttons._FreeKickHighlight = scene.Add<Anim3D>("FreeKickHighlight", buttons.transform);
			scene.Leave(buttons, "_BuyLivesPanel");

			AddMatchRig(scene);
		}

		/// <summary>
		/// The match rig: the main camera, the match and scenario logic with the kick input, the goal and the keeper,
		/// the managers they reach, and the match's panels. The pitch is laid out as the stage packs place their
		/// scenarios: the goal line on z = 0 with the goal mouth centred on x = 0, the kicks taken from negative z.
		/// </summary>
		static void AddMatchRig(SceneWiring.Scene scene)
		{
			Camera camera = scene.Add<Camera>("Main Camera", null, 0);
			camera.gameObject.tag = "MainCamera";
			// Before a kick the camera stands 4 m behind the ball at eye height, looking down towards the goal.
			FieldCameraController fieldCamera = With<FieldCameraController>(scene, camera, 0);
			fieldCamera.m_kickCameraOffset = new Vector3(0f, 1.8f, -4f);
			fieldCamera.m_kickCameraPitch = 8f;
			fieldCamera.m_framingBallWeight = Vector3.one;

			// The managers first: the panels reach them when they wake.
			Shared<CrowdAudioController>(scene, "CrowdAudioController");
			Shared<PowerupAudioController>(scene, "PowerupAudioController");
			Shared<CrowdManager>(scene, "CrowdManager");
			Shared<ContentLoader>(scene, "ContentLoader");
			Shared<WindManager>(scene, "WindManager");
			Shared<TalmeVia.GamePlay.AimControlSystem.AimControlManager>(scene, "AimControlManager");
			Shared<PauseManager>(scene, "PauseManager");
			Shared<FTUEManager>(scene, "FTUEManager");
			// The match's panels; the HUD is off until a match shows it.
			Transform panels = scene.Add<Transform>("MatchUI");
			Hud hud = scene.Add<Hud>("Hud", panels);
			hud.gameObject.SetActive(false);
			hud.lifeCountPanel = scene.Add<LifeCountPanel>("LifeCountPanel", hud.transform);
			// The lives panel slides in after a miss, and each life's icon fades out once that life is lost.
			TweenPosition slide = hud.lifeCountPanel.gameObject.AddComponent<TweenPosition>();
			slide.from = new Vector3(-200f, 0f, 0f);
			slide.enabled = false;
			hud.lifeCountPanel.slidePanelAnimation = new UITweener[] { slide };
			hud.lifeCountPanel.lifeAnimations = new UITweener[3];
			for (int i = 0; i < 3; i++)
			{
				TweenAlpha lost = scene.Add<UISprite>("Life" + (i + 1), hud.lifeCountPanel.transform).gameObject.AddComponent<TweenAlpha>();
				lost.to = 0f;
				lost.enabled = false;
				hud.lifeCountPanel.lifeAnimations[i] = lost;
			}
			// A timed round's clock: the bar that its time left fills and colours.
			hud.lifeCountPanel._TimerBar = scene.Add<UIProgressBar>("TimerBar", hud.lifeCountPanel.transform);
			hud.lifeCountPanel._TimerBar.foregroundWidget = scene.Add<UISprite>("Foreground", hud.lifeCountPanel._TimerBar.transform);
			// The boosters the player can take into a match, one slot each, and the retake button.
			hud.powerUpPanel = scene.Add<PowerUpPanel>("PowerUpPanel", hud.transform);
			foreach (PowerupType booster in new[] { PowerupType.FireBall, PowerupType.FreezeBall, PowerupType.MultiBall })
			{
				PowerupSlot slot = scene.Add<PowerupSlot>(booster.ToString(), hud.powerUpPanel.transform);
				slot._PowerupType = booster;
				slot._Collider = slot.gameObject.AddComponent<BoxCollider>();
				hud.powerUpPanel._PowerUpSlots.Add(slot);
			}
			hud.mulliganPanel = scene.Add<MulliganPanel>("MulliganPanel", hud.transform);
			hud.mulliganPanel._Button = hud.mulliganPanel.gameObject.AddComponent<BoxCollider>();
			// The round's objectives: three rows, each with its done mark.
			UiTargetObjective objectives = scene.Add<UiTargetObjective>("TargetObjective", hud.transform);
			hud._TargetObjective = objectives;
			objectives._TableObjectives = new Objectives();
			for (int i = 1; i <= 3; i++)
			{
				objectives._TableObjectives._Objectives.Add(scene.Add<CGWidget>("Objective" + i, objectives.transform));
				objectives._TableObjectives._ObjectiveComplete.Add(scene.Add<CGWidget>("ObjectiveComplete" + i, objectives.transform));
			}
			Goal goal = GoalWithZones(scene);
			fieldCamera.m_goal = goal.transform;

			MatchLogic match = scene.Add<MatchLogic>("MatchLogic");
			match.mainCamera = camera;
			// The scenario's player is the avatar's, set when the avatar is initialised: its other parts are given here.
			ScenarioLogic scenario = scene.Add<ScenarioLogic>("ScenarioLogic", null, 0);
			// A swipe starts on the ball: from a tenth of the screen above it to a fifth below, and passes it within a
			// tenth to either side.
			Inspector(With<FlickTracker>(scene, scenario), "mFlickStartPadding", new Vector3(0.1f, -0.1f, 0.2f));
			With<FlickInterpreter>(scene, scenario);
			With<KickHandler>(scene, scenario);
			scene.Add<TalmeVia.GamePlay.SwipeTracker>("SwipeTrail", scenario.transform);
			scenario.goal = goal;
			scenario.cam = fieldCamera;
			scenario.hud = hud;
			scenario._MatchLogic = match;
			scenario._ObjectivePanel = scene.Add<UiObjectivePanel>("ObjectivePanel", panels);
			scenario._Countdown = scene.Add<CountDown>("CountDown", panels);
			scenario.goalieController = Keeper(scene);
			scenario.shotFeedbackPanel = scene.Add<ShotFeedbackPanel>("ShotFeedbackPanel", panels);
			scenario._ObstaclesParent = scene.Add<ObstaclesParent>("Obstacles");
			scenario._LifeCountPanel = hud.lifeCountPanel;
			// A bullet-time approach slows from full speed to a fifth (easy) or to three fifths (hard) as it nears the ball.
			scenario.btAnimRate_Easy = AnimationCurve.Linear(0f, 1f, 1f, 0.2f);
			scenario.btAnimRate_Hard = AnimationCurve.Linear(0f, 1f, 1f, 0.6f);
			// The bonus shot's effect, which the scenario clones from a template kept off.
			Transform templates = scene.Add<Transform>("MatchTemplates");
			templates.gameObject.SetActive(false);
			ScoreParticles3D climax = scene.Add<ScoreParticles3D>("ClimaxEffects", templates);
			With<Animator>(scene, climax);
			scenario._ClimaxEffects = climax.gameObject;
			Part<PowerupManager>(scene).powerupPrefabs = PowerupTemplates(scene, templates);
			scenario._DefendersParent = Node("DefendersPool", scenario.transform, Vector3.zero);
			DefenderTemplate(scene, scenario.transform);
			match.scenarioLogic = scenario;

			// The HUD's pause button opens the pause menu.
			PauseMenu pause = scene.Add<PauseMenu>("PauseMenu", panels);
			hud._PauseBtn = Node("PauseButton", hud.transform, Vector3.zero).gameObject;
			hud._PauseBtn.AddComponent<BoxCollider>();
			hud._PauseBtn.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => pause.Show(true)));
			scene.Add<PostMatchFailPanel>("PostMatchFailPanel", panels);
			// A booster not held free is bought on this panel.
			scene.Add<PurchaseBooster>("PurchaseBooster", panels);
			scene.Add<OutOfKicksPanel>("OutOfKicksPanel", panels);
			scene.Add<UiRoundFail>("UiRoundFail", panels);
			// After a won match: the results panel's buttons, labels and lists, and the share and level-complete panels.
			PostMatchPanel results = Part<PostMatchPanel>(scene);
			Deepen(scene, results, 2);
			results.nextMatchButton = scene.Add<UIButton>("NextMatch", results.transform);
			scene.Add<UILabel>("Label", results.nextMatchButton.transform);
			// The rewards list's line, copied per reward: the quantity's label.
			results.rewardsList = Node("RewardsList", results.transform, Vector3.zero).gameObject.AddComponent<ItemListPanel>();
			Transform rewardLine = Node("RewardLine", results.rewardsList.transform, Vector3.zero);
			rewardLine.gameObject.SetActive(false);
			results.rewardsList._SlotTemplate = rewardLine.gameObject.AddComponent<ItemListSlot>();
			rewardLine.gameObject.AddComponent<UILabel>();
			results.rewardsList._SlotTemplate._Widget = rewardLine.gameObject.AddComponent<CGWidget>();
			// The line of the bag a level gives, copied into the list: the bag's picture.
			CGWidget bagLine = Node("BagReward", results.transform, Vector3.zero).gameObject.AddComponent<CGWidget>();
			bagLine.gameObject.SetActive(false);
			bagLine._Texture = bagLine.gameObject.AddComponent<UITexture>();
			results._BagWidget = bagLine;
			// The friends' board, whose row, copied per friend, shows a name and a score.
			results._FriendListPanel = scene.Add<FBFriendListPanel>("FriendListPanel", results.transform);
			results._FriendListPanel._Template = scene.Add<CGWidget>("FriendRow", results._FriendListPanel.transform);
			results._FriendListPanel._Template.gameObject.SetActive(false);
			UiLeaderboardItem friendRow = results._FriendListPanel._Template.gameObject.AddComponent<UiLeaderboardItem>();
			friendRow._Name = scene.Add<UILabel>("Name", friendRow.transform);
			friendRow._Score = scene.Add<UILabel>("Score", friendRow.transform);
			scene.Add<ConfirmSharePanel>("ConfirmSharePanel", panels);
			scene.Add<LevelCompletePanel>("LevelCompletePanel", panels);

			// The match state the stage manager keeps (the editor makes it without running its constructor), and the
			// bonus shot it hands out once a round's objective is met: straight at the goal, no keeper.
			StageManager stages = Part<StageManager>(scene);
			stages._matchStateData = (MatchStateData)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(MatchStateData));
			stages._ClimaxScenarioData = new List<ScenarioData> { Resources.Load<ScenarioData>("climaxscenarios/ClimaxShot") };
		}

		/// <summary>
		/// A goal of a real pitch's measures: a mouth 7.32 m wide and 2.44 m high on the goal line. Its scoring
		/// triggers just behind the line split the mouth into the zones Goal reads (one star for the middle third, two
		/// for the lower sides, three for the top corners); no-goal triggers beside and above it take a wide shot.
		/// </summary>
		static Goal GoalWithZones(SceneWiring.Scene scene)
		{
			const float halfWidth = 7.32f / 2, height = 2.44f, depth = 1f;
			Goal goal = scene.Add<Goal>("Goal");
			goal.goalHalfWidth = halfWidth;
			goal.bottomCenter = Node("BottomCenter", goal.transform, Vector3.zero);
			goal.topCenter = Node("TopCenter", goal.transform, new Vector3(0f, height, 0f));
			Transform triggers = Node("GoalTriggers", goal.transform, Vector3.zero);
			goal._GoalTriggerParent = triggers.gameObject;
			float third = halfWidth * 2 / 3;
			Transform middle = Node("Zone1", triggers, Vector3.zero), sides = Node("Zone2", triggers, Vector3.zero), corners = Node("Zone3", triggers, Vector3.zero);
			Trigger("Middle", middle, new Vector3(0f, height / 2, depth / 2), new Vector3(third, height, depth));
			foreach (float side in new[] { -1f, 1f })
			{
				float x = side * (halfWidth - third / 2);
				Trigger("Low", sides, new Vector3(x, height / 4, depth / 2), new Vector3(third, height / 2, depth));
				Trigger("Top", corners, new Vector3(x, height * 3 / 4, depth / 2), new Vector3(third, height / 2, depth));
			}
			goal._TriggeringCollidersParent = new[] { middle.gameObject, sides.gameObject, corners.gameObject };
			goal.hitVisualizationSprites = new[] { middle, sides, corners }.Select(z => Node("Hit", z, Vector3.zero).gameObject).ToArray();
			const float wide = 30f;
			Transform wideTriggers = Node("NoGoalTriggers", goal.transform, Vector3.zero);
			goal.NoGoalTriggerColliders = new[]
			{
				Trigger("Left", wideTriggers, new Vector3(-(halfWidth + wide / 2), wide / 2, depth / 2), new Vector3(wide, wide, depth)),
				Trigger("Right", wideTriggers, new Vector3(halfWidth + wide / 2, wide / 2, depth / 2), new Vector3(wide, wide, depth)),
				Trigger("Above", wideTriggers, new Vector3(0f, height + wide / 2, depth / 2), new Vector3(halfWidth * 2, wide, depth)),
			};
			BoxCollider junior = Node("OuterColliderJunior", goal.transform, new Vector3(0f, height / 2, depth)).gameObject.AddComponent<BoxCollider>();
			junior.size = new Vector3(halfWidth * 2, height, 0.1f);
			goal.OuterColliderJunior = junior;
			return goal;
		}

		/// <summary>The boosters' effects in the order PowerupManager takes them (the bonus shot in the retake's place, the
		/// later ones two places down): the booster's own class where it has one.</summary>
		static GameObject[] PowerupTemplates(SceneWiring.Scene scene, Transform parent)
		{
			PowerupType[] order =
			{
				PowerupType.FireBall, PowerupType.MagnetBall, PowerupType.GoldenBall, PowerupType.FreezeBall, PowerupType.MultiBall,
				PowerupType.BonusShot, PowerupType.Slacken, PowerupType.EagleEye, PowerupType.MultiBallCurveCone, PowerupType.Mirror,
				PowerupType.AeroDynamic, PowerupType.Banana, PowerupType.Teleport,
			};
			return order.Select(type =>
			{
				System.Type effectClass = typeof(PowerupEffect).Assembly.GetType(type.ToString());
				GameObject effect = Node(type.ToString(), parent, Vector3.zero).gameObject;
				PowerupEffect component = (PowerupEffect)effect.AddComponent(effectClass != null && typeof(PowerupEffect).IsAssignableFrom(effectClass) ? effectClass : typeof(PowerupEffect));
				component.type = type;
				scene.mParts.Add(new KeyValuePair<Component, int>(component, 2));
				With<NetworkPowerHandler>(scene, component);
				return effect;
			}).ToArray();
		}

		/// <summary>The keeper: a 1.85 m body facing the kicker whose trunk and arms (spread at shoulder height, 0.9 m each
		/// side) are the triggers that push the ball back; 0.6 m deep, as far as a ball flies in a fixed step.</summary>
		static GoalieController Keeper(SceneWiring.Scene scene)
		{
			GoalieController keeper = scene.Add<GoalieController>("Goalie");
			keeper.goalieBody = scene.Add<GoalieBody>("GoalieBody", keeper.transform);
			keeper.goalieBody.colliders = new[]
			{
				Trigger(Node("Trunk", keeper.goalieBody.transform, Vector3.zero), new Vector3(0f, 0.95f, 0f), new Vector3(0.5f, 1.9f, 0.6f)),
				Trigger(Node("Arms", keeper.goalieBody.transform, Vector3.zero), new Vector3(0f, 1.5f, 0f), new Vector3(1.8f, 0.3f, 0.6f)),
			};
			// On every stage the keeper wears the catalogue's blue or red shirt (the one no challenger wears) with its other
			// pieces and the one pair of gloves.
			keeper._GoalieOutfitsForStages = System.Enum.GetValues(typeof(Stage)).Cast<Stage>().Select(stage => new GoalieController.GoalieStageOutfits
			{
				_Stage = stage,
				_StageOutfitData = new[] { "tshirt_blue", "tshirt_red" }.Select(shirt => new GoalieController.GoalieStageOutfits.StageOutfits
				{
					gloveId = "gloves_01",
					_Outfit = new[] { shirt, "shorts_white", "socks_white", "hair_short", "shoes_black", "skin_01" }.Zip(
						new[] { ArticleType.Shirt, ArticleType.Shorts, ArticleType.Socks, ArticleType.Hair, ArticleType.Shoes, ArticleType.Skin },
						(id, type) => new GoalieController.GoalieStageOutfits.StageOutfits.OutfitData { _ID = id, _Type = type }).ToList(),
				}).ToList(),
			}).ToArray();
			return keeper;
		}

		/// <summary>
		/// The wall player the scenario clones (tagged with its gender): a model with the bones Defender looks up, its
		/// calves, head and trunk as triggers where a 1.8 m player has them.
		/// </summary>
		static void DefenderTemplate(SceneWiring.Scene scene, Transform parent)
		{
			Defender defender = scene.Add<Defender>("DefenderMale", parent);
			defender.gameObject.tag = "Male";
			defender.colliders = new CollisionAnnouncer[4];
			Transform model = Node("DefenderMale_Model_03", defender.transform, Vector3.zero);
			model.gameObject.AddComponent<Animator>();
			defender._PlayerModel = model;
			// Its head's mesh (blank art), which the face shapes are applied to.
			defender.skinRenderer = Node("Head_Geo", model, Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
			defender.skinRenderer.sharedMesh = new Mesh();
			Transform spine = Node("Bip001_Spine", Node("Bip001_Pelvis", Node("Bip001", Node("ROOT", model, Vector3.zero), Vector3.zero), new Vector3(0f, 1f, 0f)), new Vector3(0f, 0.1f, 0f));
			Trigger(spine, new Vector3(0f, 0.2f, 0f), new Vector3(0.45f, 0.6f, 0.25f));
			foreach (string side in new[] { "R", "L" })
			{
				Transform thigh = Node("Bip001_" + side + "_Thigh", spine, new Vector3(side == "R" ? 0.12f : -0.12f, -0.2f, 0f));
				Trigger(Node("Bip001_" + side + "_Calf", thigh, new Vector3(0f, -0.45f, 0f)), new Vector3(0f, -0.15f, 0f), new Vector3(0.15f, 0.6f, 0.15f));
			}
			Transform head = Node("Bip001_Head", Node("Bip001_Neck", Node("Bip001_Spine2", Node("Bip001_Spine1", spine, new Vector3(0f, 0.15f, 0f)), new Vector3(0f, 0.15f, 0f)), new Vector3(0f, 0.15f, 0f)), new Vector3(0f, 0.12f, 0f));
			SphereCollider skull = head.gameObject.AddComponent<SphereCollider>();
			skull.radius = 0.12f;
			skull.isTrigger = true;
			head.gameObject.AddComponent<CollisionAnnouncer>();
		}

		static CollisionAnnouncer Trigger(Transform node, Vector3 centre, Vector3 size)
		{
			BoxCollider box = node.gameObject.AddComponent<BoxCollider>();
			box.center = centre;
			box.size = size;
			box.isTrigger = true;
			return node.gameObject.AddComponent<CollisionAnnouncer>();
		}

		static CollisionAnnouncer Trigger(string name, Transform parent, Vector3 centre, Vector3 size)
		{
			return Trigger(Node(name, parent, centre), Vector3.zero, size);
		}

		/// <summary>The map: one stage per stage pack, each with a marker per level of its pack (named to sort in
		/// play order) and the slot template it clones on them. It is off until the map state shows it, so that its
		/// stages wake once the stage packs are loaded.</summary>
		static CareerMap CareerMapWithStages(SceneWiring.Scene scene)
		{
			CareerMap map = scene.Add<CareerMap>("CareerMap");
			map.gameObject.SetActive(false);
			MapSlot slot = scene.Add<MapSlot>("MapSlot", map.transform);
			MapTileBagItem bag = scene.Add<MapTileBagItem>("BagItem", map.transform);
			// The sign of a stage's shut gate, with the gate's panel, that a gated stage puts on its first level.
			LevelRequirements requirements = scene.Add<LevelRequirements>("LevelRequirements", map.transform);
			Stage[] stages = { Stage.Street, Stage.CityPlayground, Stage.National, Stage.National_II };
			const int levels = 2;
			const float length = 40f;
			for (int s = 0; s < stages.Length; s++)
			{
				CareerStage stage = scene.Add<CareerStage>(stages[s].ToString(), map.transform);
				stage.transform.localPosition = new Vector3(0f, 0f, length * s);
				stage._Stage = stages[s];
				stage._StartIndex = levels * s;
				stage._MatchSlotPrefab = slot.gameObject;
				stage._BagItemPrefab = bag.gameObject;
				stage._LevelRequirementPrefab = requirements.gameObject;
				stage._Music = new AudioClip { name = stages[s].ToString() };
				stage._StartMarker = Node("StartMarker", stage.transform, new Vector3(0f, 0f, -length / 2));
				stage._EndMarker = Node("EndMarker", stage.transform, new Vector3(0f, 0f, length / 2));
				stage._MarkerParent = Node("Markers", stage.transform, Vector3.zero);
				for (int m = 0; m < levels; m++)
					Node("Marker" + (m + 1).ToString("00"), stage._MarkerParent, new Vector3(0f, 0f, length / levels * m));
				// Each level takes the gift marker at its place in the stage.
				stage._GiftMarkerParent = Node("GiftMarkers", stage.transform, Vector3.zero);
				for (int m = 0; m < levels; m++)
					Node("GiftMarker" + (m + 1).ToString("00"), stage._GiftMarkerParent, new Vector3(1f, 0f, length / levels * m));
			}
			map._CameraTransform = Node("MapCamera", map.transform, Vector3.zero);
			return map;
		}

		static Transform Node(string name, Transform parent, Vector3 position)
		{
			Transform node = new GameObject(name).transform;
			node.SetParent(parent, false);
			node.localPosition = position;
			return node;
		}

		/// <summary>The UI root's state panels are the node that loaders find as "[UI]/Anchor/StatePanels".</summary>
		static void StatePanels(SceneWiring.Scene scene)
		{
			GuiManager gui = Part<GuiManager>(scene);
			if (gui._StatePanels != null)
				return;
			gui._StatePanels = Node("StatePanels", Node("Anchor", gui.transform, Vector3.zero), Vector3.zero);
		}

		/// <summary>The object of type T already put in this scene, or null.</summary>
		static T Part<T>(SceneWiring.Scene scene) where T : Component
		{
			foreach (KeyValuePair<Component, int> part in scene.mParts)
				if (part.Key is T)
					return (T)part.Key;
			return null;
		}

		/// <summary>Another component of the scene's object that on carries, its fields filled like the object's own.</summary>
		static T With<T>(SceneWiring.Scene scene, Component on, int depth = 2) where T : Component
		{
			T component = on.GetComponent<T>();
			if (component == null)
				component = on.gameObject.AddComponent<T>();
			scene.mParts.Add(new KeyValuePair<Component, int>(component, depth));
			return component;
		}

		/// <summary>Fills the unset fields of a scene object added elsewhere to depth (its parts the scene gives it).</summary>
		static void Deepen(SceneWiring.Scene scene, Component component, int depth)
		{
			int at = scene.mParts.FindIndex(p => p.Key == component);
			scene.mParts[at] = new KeyValuePair<Component, int>(component, System.Math.Max(depth, scene.mParts[at].Value));
		}

		/// <summary>Sets a private field as the editor's inspector does.</summary>
		static void Inspector(Component component, string field, object value)
		{
			component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(component, value);
		}

		/// <summary>A manager more than one part of the game needs: the one in the scene, else added.</summary>
		static T Shared<T>(SceneWiring.Scene scene, string name) where T : Component
		{
			T existing = Part<T>(scene);
			return existing != null ? existing : scene.Add<T>(name);
		}
	}
}
