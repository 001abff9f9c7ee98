using System;

/// <summary>
/// A range of floats from _Min to _Max.
/// </summary>
[Serializable]
public class FloatRange
{
    public float _Min;
    public float _Max;

    public FloatRange() { }

    public FloatRange(float inMin, float inMax)
    {
        _Min = inMin;
        _Max = inMax;
    }

    /// <summary>
    /// A random value between _Min and _Max.
    /// </summary>
    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(_Min, _Max);
    }
}
