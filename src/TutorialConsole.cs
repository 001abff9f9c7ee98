/*
 * Registers itself under the "Tutorial" console command and, when given arguments, sets
 * TutorialManager's static completion flag from the first one, returning that value.
 */
using UnityEngine;
using SelneRa;

public class TutorialConsole : MonoBehaviour, IConsole
{
    void Start()
    {
        UiConsole.Register("Tutorial", this);
    }

    public void OnHelp()
    {
        UiConsole.WriteLine("Tutorial is failed to update");
    }

    public bool OnExecute(string[] args, string baseCommand)
    {
        bool active = false;
        if (args.Length > 0)
        {
            //turn on and off tutorial
            if (bool.TryParse(args[0], out active))
            {
                UiConsole.WriteLine("tutorial compete :" + active);
            }
            // Runs even when parsing fails, so an argument like "yes" leaves active false and
            // clears the flag.
            TutorialManager._TutorialsComplete = active;
        }

        return active;
    }
}
