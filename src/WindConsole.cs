/*
 * Registers as the UI console's Wind command. "info on" activates every UiWindInfo object found,
 * including inactive ones, and "info" with any other value deactivates them.
 */
using UnityEngine;

using SelneRa;

public class WindConsole : MonoBehaviour, IConsole
{
    void Start()
    {
        UiConsole.Register("Wind", this);
    }

    public void OnHelp()
    {
        UiConsole.WriteLine("Cannot update Wind data");
    }

    public bool OnExecute(string[] args, string baseCommand)
    {
        if (args.Length == 2 && args[0] == "info")
        {
            // Any value other than "on" hides the objects.
            bool show = (args[1] == "on");
            var UiWindInfos = Resources.FindObjectsOfTypeAll<UiWindInfo>();
            if (UiWindInfos != null)
            {
                foreach (var ui in UiWindInfos)
                {
                    ui.gameObject.SetActive(show);
                }
            }
            return true;
        }

        // Returning false reports that the command was not handled.
        return false;
    }
}
