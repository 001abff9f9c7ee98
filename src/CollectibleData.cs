/*
 * Two serializable data holders: one sets a collectible's type, rewards, movement speed and
 * direction, starting position and floating values; the other pairs a collectible type with bundle
 * and icon paths.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CollectibleData
{
    public CollectibleType _Type;
    public List<CollectibleRewards> _Rewards;
    public float _Speed = 0.5f;
    public Vector3 _MovementDirection = new Vector3(1f, 0f, 0f);
    public Vector3 _StartingPosition = new Vector3(3.15f, 1f, 0f);
    public Vector2 _FloatingValues = Vector2.zero;
}

[System.Serializable]
public class QuestItemBundlePath
{
    public CollectibleType _Type;
    public string _BundlePath = string.Empty;
    public string _IconPath = string.Empty;
}
