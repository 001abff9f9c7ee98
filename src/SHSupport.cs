using UnityEngine;

/// <summary>
/// The game's help desk (FAQ and contact). The help desk service is not part of this build:
/// asking for help is logged.
/// </summary>
public class SHSupport
{
    public virtual void ShowHelp()
    {
        Debug.Log("SHSupport::ShowHelp : the help desk is not available");
    }
}
