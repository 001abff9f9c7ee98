// Stand-in for ProFlare (ProFlares lens-flare asset): nothing is drawn; the flare holds its tint.
using UnityEngine;

public class ProFlare : MonoBehaviour
{
    public Color GlobalTintColor = Color.white;

    /// <summary>Rebuilds the flare from its settings; there is nothing to draw here.</summary>
    public void ReInitialise()
    {
    }
}
