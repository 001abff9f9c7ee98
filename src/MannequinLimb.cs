using System;
using UnityEngine;

/// <summary>
/// One optional body piece of the avatar model (a sleeve, a bare arm, a knee) that clothing shows
/// or hides depending on its cut. The mannequin and each challenger list theirs in the inspector.
/// </summary>
[Serializable]
public class MannequinLimb
{
    public enum LimbType
    {
        LongSleeve,
        HalfSleeve,
        TankTop,
        Knees,
        NoSleeve
    }

    public LimbType type;
    public GameObject limbObject;
}
