/*
 * Console command handler registered under "bag". For "add <type>", it builds a new bag slot of
 * one of three named types, hands it to the bag slot manager, and refreshes the slot UI if one
 * exists.
 */
using SelneRa.SoccerHeroes.BagSlot.UI;
using SelneRa.SoccerHeroes.Gameplay.BagSlot;
using static SelneRa.SoccerHeroes.Gameplay.BagSlot.BagSlots;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// provide console support for bag slots
/// </summary>
public class BagConsole : BaseBehaviour, SelneRa.IConsole
{

    // Use this for initialization
    void Start()
    {
        SelneRa.UiConsole.Register("bag", this);
    }

    public void OnHelp()
    {
        SelneRa.UiConsole.WriteLine("Help from BagConsole");
    }

    public bool OnExecute(string[] args, string baseCommand)
    {
        if (args[0] == "add")
        {
            if (args.Length == 2)
            {
                // These are the accepted bag types. The argument is compared to each one through
                // Utilities.Equals, and the list's own spelling is what gets stored.
                var bagTypes = new List<string> { "Common", "Rare", "Premium" };

                for (int i = 0; i < bagTypes.Count; i++)
                {
                    if (Utilities.Equals(args[1], bagTypes[i]))
                    {
                        BagSlotsManager.SetBagSlot(new BagSlot(bagTypes[i], 60, 10, 0), true);

                        // The refresh runs only when the UI singleton exists, so the command
                        // leaves a missing slot screen alone.
                        if (UiBagSlots.HasInstance())
                        {
                            UiBagSlots.Instance.RefreshSlots();
                        }
                        return true;
                    }
                } 
            }
            
        }
        else
        {
            SelneRa.UiConsole.WriteLine("Invalid command!, try \"player slot add bag_id");
        }
        // An "add" with the wrong argument count or an unmatched type returns false here without
        // printing anything.
        return false;
    }
}
