// Stand-in for the GameSparks server (not rebuilt). A request is answered from a JSON file in the
// data folder: for LogEventRequest/LogChallengeEventRequest the file is named after the event key
// (systemGetConfiguration.json), for any other request after its type
// (DeviceAuthenticationRequest.json). The file holds the whole answer ("scriptData", "error", ...).
// With no file the answer is an error ("error": {"message": ...}). No game rule is computed here.
// The data folder is the environment variable GAMESPARKS_DATA_PATH, or else the folder
// GameSparks/data beside this assembly. Every request sent is kept, in order, in Requests.
// Answers are delivered at the start of the next engine frame (never inside Send), as the SDK
// delivers them on the main thread. A server push is a JSON file put into the data folder's
// messages/ folder: at the start of each frame, once the game listens (ScriptMessage.Listener),
// each such file is taken away and handed to the listener as a ScriptMessage, in name order.
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Messages;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static class GSLocalServer
	{
		public const string DataPathVariable = "GAMESPARKS_DATA_PATH";

		static readonly object sLock = new object();
		static readonly List<GSData> sRequests = new List<GSData>();
		static int sGeneration;
		static bool sAvailable = true;
		static bool sAuthenticated;
		static object sMessagePoll;

		/// <summary>The folder the answers are read from.</summary>
		public static string DataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable(DataPathVariable);
				if (!string.IsNullOrEmpty(path))
					return path;
				string dir = Path.GetDirectoryName(typeof(GSLocalServer).Assembly.Location);
				if (string.IsNullOrEmpty(dir))
					dir = AppContext.BaseDirectory;
				return Path.Combine(dir, "GameSparks", "data");
			}
		}

		/// <summary>Copies of the requests sent, in the order they were sent.</summary>
		public static List<GSData> Requests
		{
			get { lock (sLock) return new List<GSData>(sRequests); }
		}

		public static bool Available
		{
			get { return sAvailable; }
		}

		public static bool Authenticated
		{
			get { return sAuthenticated; }
		}

		/// <summary>Makes the server reachable or not; GS.GameSparksAvailable reports it on the next frame.
		/// While unreachable every request is answered with an error.</summary>
		public static void SetAvailable(bool available)
		{
			sAvailable = available;
			Deliver(() => GS.RaiseAvailable(available));
		}

		/// <summary>Forgets the requests, the answers not yet delivered and the login.</summary>
		public static void Reset()
		{
			lock (sLock)
				sRequests.Clear();
			sGeneration++;
			sAvailable = true;
			sAuthenticated = false;
		}

		/// <summary>The name of the data file (without .json) that answers a request.</summary>
		public static string AnswerName(GSData request)
		{
			string type = RequestType(request);
			if (type == "LogEventRequest" || type == "LogChallengeEventRequest")
				return request.GetString("eventKey");
			return type;
		}

		static string RequestType(GSData request)
		{
			string type = request.GetString("@class") ?? "";
			return type.StartsWith(".") ? type.Substring(1) : type;
		}

		internal static GSObject Handle(GSData request)
		{
			GSData copy = new GSData((JObject)request.mData.DeepClone());
			lock (sLock)
				sRequests.Add(copy);

			string type = RequestType(copy);
			string name = AnswerName(copy);
			if (!sAvailable)
				return Error(type, "service unavailable");
			if (string.IsNullOrEmpty(name))
				return Error(type, "service unavailable: the request names no answer");

			string file = Path.Combine(DataPath, name + ".json");
			if (!File.Exists(file))
				return Error(type, "service unavailable: no answer for " + name);

			JObject answer;
			try
			{
				answer = GSData.ParseObject(File.ReadAllText(file));
			}
			catch (Exception e)
			{
				return Error(type, "service unavailable: " + name + ".json cannot be read: " + e.Message);
			}
			if (answer["@class"] == null)
				answer["@class"] = "." + ResponseType(type);

			if (answer["error"] == null && (type == "DeviceAuthenticationRequest" || type == "AuthenticationRequest" || type == "FacebookConnectRequest"))
				Deliver(() => sAuthenticated = true);
			return new GSObject(answer);
		}

		static string ResponseType(string requestType)
		{
			return requestType.EndsWith("Request") ? requestType.Substring(0, requestType.Length - "Request".Length) + "Response" : requestType;
		}

		static GSObject Error(string requestType, string message)
		{
			JObject answer = new JObject();
			answer["@class"] = "." + ResponseType(requestType);
			answer["error"] = new JObject(new JProperty("message", message));
			return new GSObject(answer);
		}

		/// <summary>Starts looking for pushed messages at the start of every frame (again after an engine reset).</summary>
		internal static void ListenForMessages()
		{
			object poll = sMessagePoll = new object();
			UnityEngine.EngineLoop.AtFrameStart(() => PollMessages(poll));
		}

		static void PollMessages(object poll)
		{
			if (poll != sMessagePoll)
				return;
			UnityEngine.EngineLoop.AtFrameStart(() => PollMessages(poll));
			string dir = Path.Combine(DataPath, "messages");
			if (!Directory.Exists(dir))
				return;
			string[] files = Directory.GetFiles(dir, "*.json");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				string text;
				try
				{
					text = File.ReadAllText(file);
					File.Delete(file);
				}
				catch (IOException)
				{
					// Still being written: the next frame takes it.
					continue;
				}
				JObject message;
				try
				{
					message = GSData.ParseObject(text);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogWarning("GameSparks stand-in: message " + Path.GetFileName(file) + " is not JSON: " + e.Message);
					continue;
				}
				Action<ScriptMessage> listener = ScriptMessage.Listener;
				if (listener != null)
					listener(new ScriptMessage(new GSData(message)));
			}
		}

		/// <summary>Runs an answer at the start of the next engine frame (UnityEngine.EngineLoop), which
		/// logs an exception in it and goes on. What Reset came before is dropped.</summary>
		internal static void Deliver(Action action)
		{
			int generation = sGeneration;
			UnityEngine.EngineLoop.AtFrameStart(() =>
			{
				if (generation == sGeneration)
					action();
			});
		}
	}
}
