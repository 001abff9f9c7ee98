using System;
using BRADADEX.WebService;
using SelneRa;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		/// <summary>dotnet run --project host [maxFrames]: runs the start and prints where it got; once the menu (or a new
		/// player's tutorial match) is reached,
		/// each line of the standard input is typed into the debug console, until the input ends.</summary>
		public static int Main(string[] args)
		{
			int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;
			bool reached = Boot.Run(maxFrames);
			BullyFSM fsm = BullyFSM.pInstance;
			Console.WriteLine("state reached: " + (fsm != null && fsm.current != null ? fsm.current.name : "(none)")
				+ (Boot.InMainMenu && !reached ? " (home screen not shown)" : "") + (Boot.InTutorialMatch ? " (first-time tutorial match)" : ""));
			if (Boot.Failure != null)
				Console.WriteLine("failed: " + Boot.Failure + (Boot.Popup != null ? " (popup: " + Boot.Popup + ")" : ""));
			if (UserData.pPlayer != null)
				Console.WriteLine("player: " + UserData.pPlayer.playerId + ", level " + UserData.pPlayer.level
					+ ", soft currency " + UserData.pPlayer.softCurrency + ", hard currency " + UserData.pPlayer.hardCurrency
					+ ", energy " + UserData.pPlayer.energyCurrent);
			if (GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.gameItems != null)
				Console.WriteLine("catalog items: " + GSConfiguration.mCatalog.gameItems.Count);
			if (reached)
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
				{
					UiConsole.Execute(line);
					// The frames the command's server answer and its callbacks take.
					EngineLoop.Run(60);
				}
			}
			return reached ? 0 : 1;
		}
	}
}
