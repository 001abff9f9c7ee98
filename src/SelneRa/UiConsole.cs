using System.Collections.Generic;
using UnityEngine;

namespace SelneRa
{
    /// <summary>
    /// The debug console: consoles register under a command word, and WriteLine prints a line to
    /// the log (and the console when it is shown).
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

        public static void WriteLine(string inText)
        {
            Debug.Log("[Console] " + inText);
        }
    }
}
