/*
 * Registers with the SelneRa UI console under the name "gpgs" and handles one command, "ach
 * <index> <amount>". It loads the achievements data from Resources, checks the index against that
 * list, and increments the chosen achievement through the manager singleton.
 */
using System;

//----------------------------------------------------------------------------
// GPGSConsole
// ------------------------------------------------------------
// A console to test GPGS
//------------------------------------------------------------------
public class GPGSConsole : BaseBehaviour, SelneRa.IConsole
{
    //------------------------------------------------------------
    // Inherited
    //------------------------------------------------------------
    void Start()
    {
        SelneRa.UiConsole.Register( "gpgs", this );
    }

    public void OnHelp()
    {
        SelneRa.UiConsole.WriteLine( "Help from GPGSConsole" );
    }

    public bool OnExecute( string[] args, string baseCommand )
    {
        if ( args[0] == "ach" )					// ach is the argument for achievements
        {
            // args[1] must be present and be an integer, or Parse throws.
            int index = Int32.Parse( args[1] );

            var data = SelneRa.ResourceManager.LoadFromResources<CGGooglePlayAchievementsData>( "CGGooglePlayAchievements" );
            if ( index >= data._Achievements.Count )
            {
                UnityEngine.Debug.Log( "Couldn't find the index " + index );
            }
            else
            {
				int amount = Int32.Parse(args[2]);
                CGGooglePlayAchievementManager.Instance.IncrementAchievement( index, amount );
            }
        }

        // Returns true for every command, even an unknown one or an index that is out of range.
        return true;
    }
}
