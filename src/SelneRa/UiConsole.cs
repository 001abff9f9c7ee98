using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelneRa
{
    /// <summary>
    /// The debug console: consoles register under a command word, a line typed into the console
    /// goes to the console registered under its first word, and WriteLine prints a line to the log
    /// (and the console when it is shown).
    /// </summary>
    public static class UiConsole
    {
        static readonly Dictionary<string, IConsole> mConsoles = new Dictionary<string, IConsole>();

        /// <summary>
        /// Whether the console is shown (set from the settings' debug buttons).
        /// </summary>
        public static bool pEnableConsole { get; set; }

        public static void Register(string inCommand, IConsole inConsole)
        {
            if (!string.IsNullOrEmpty(inCommand) && inConsole != null)
                mConsoles[inCommand.ToLowerInvariant()] = inConsole;
        }

        /// <summary>
        /// Runs a typed line once the console is enabled: "help" asks every console for its help,
        /// a command word alone asks its console for help, and a command word with arguments hands
        /// them to its console. A word that is the start of only one command (as "ball" is of
        /// "balls") stands for it. Returns the console's result; false for a line it cannot run.
        /// </summary>
        public static bool Execute(string inLine)
        {
            if (!pEnableConsole)
            {
                WriteLine("The console is not enabled");
                return false;
            }

            string[] words = (inLine ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return false;

            string command = words[0].ToLowerInvariant();
            if (command == "help")
            {
                foreach (IConsole console in mConsoles.Values)
                    console.OnHelp();
                return true;
            }

            string registered = Find(command);
            if (registered == null)
            {
                WriteLine("Unknown command: " + words[0]);
                return false;
            }

            IConsole target = mConsoles[registered];
            string[] args = new string[words.Length - 1];
            Array.Copy(words, 1, args, 0, args.Length);
            if (args.Length == 0)
            {
                target.OnHelp();
                return true;
            }
            return target.OnExecute(args, registered);
        }

        /// <summary>
        /// The registered command that inCommand names, or null.
        /// </summary>
        static string Find(string inCommand)
        {
            if (mConsoles.ContainsKey(inCommand))
                return inCommand;

            string found = null;
            foreach (string registered in mConsoles.Keys)
            {
                if (registered.StartsWith(inCommand, StringComparison.Ordinal))
                {
                    if (found != null)
                        return null;
                    found = registered;
                }
            }
            return found;
        }

        public static void WriteLine(string inText)
        {
            Debug.Log("[Console] " + inText);
        }
    }
}
