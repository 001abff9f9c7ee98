/*
 * Serializable pairing of a powerup type with the level index that unlocks it.
 */
using UnityEngine;

[System.Serializable]
public class PowerUpUnLockData
{
    public int _UnlocksAtLevelIdx;
    public PowerupType _Type = PowerupType.Undefined;
}
