using System;
using System.Collections.Generic;
using BRADADEX.WebService;
using GameSparks.Api.Messages;
using SelneRa;
using SelneRa.UI;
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
			scene.Add<BannerEvents>("BannerEvents");
			scene.Add<BuddyChallengePopup>("BuddyChallengePopup");
			AddPlayWithFriends(scene);

			// Banners may show over the menus: the home screen and the bottom bar.
			foreach (GuiPanel menu in Resources.FindObjectsOfTypeAll<GuiPanel>())
				if (menu is MainScreen || menu is UiBottomBar)
					menu.bannerAffiliation = GuiPanel.BannerAffiliation.CanShow;

			ScriptMessage.Listener = OnServerMessage;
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
