/*
 * Console command handler registered under "balls". It forwards "add all" and "level <value>" to
 * ball cheat calls for the player named "me" and prints each outcome to the console once the call
 * reports back.
 */
using BRADADEX.WebService;
using UnityEngine;



public class BallConsole : MonoBehaviour, SelneRa.IConsole
{

    public void OnHelp()
    {
        SelneRa.UiConsole.WriteLine("Help from BallConsole");
    }

    /// <summary>
    /// Adding items to players inventory.
    /// </summary>
    /// <param name="args"></param>
    /// <param name="baseCommand"></param>
    /// <returns></returns>
    public bool OnExecute(string[] args, string baseCommand)
    {
        if (args[0] == "add")
        {
            if (args.Length == 2)
            {
                if (args[1] == "all")
                {
                    // The call is asynchronous, so this callback prints success or failure later,
                    // after OnExecute has already returned.
                    GSBallCheats.AddAllBalls("me", (succes) => 
                    {
                        if (succes)
                        {
                            SelneRa.UiConsole.WriteLine("Successfully added all balls to players inventory!");
                        }
                        else
                        {
                            SelneRa.UiConsole.WriteLine("Something went wrong while adding balls to players inventory!");                          
                        }
                    });
                }
                else
                {
                    SelneRa.UiConsole.WriteLine("Invalid arguments!, try \"ball add all\"");
                }
            }
            else
            {
                SelneRa.UiConsole.WriteLine("Invalid arguments!, try \"ball add all\"");
            }
        }
        else if (args[0] == "level")
        {
            if (args.Length == 2)
            {
                // The level argument is passed on as the raw string, with no parsing or range
                // check here.
                GSBallCheats.SetAllBallLevel("me", args[1], (succes) =>
                {
                    if (succes)
                    {
                        SelneRa.UiConsole.WriteLine("Successfully set players ball level!");
                    }
                    else
                    {
                        SelneRa.UiConsole.WriteLine("Something went wrong while setting players ball level!");
                    }
                });
            }
            else
            {
                SelneRa.UiConsole.WriteLine("Invalid arguments!, try \"ball level level_id\"");
            }
        }
        // Returns true for every input. Argument errors are reported only as console text, and a
        // first word other than "add" or "level" prints nothing.
        return true;
    }

    // Use this for initialization
    void Start()
    {
        // Registration happens in Start, so the command is reachable only once this component has
        // started.
        SelneRa.UiConsole.Register("balls", this);
    }
}
