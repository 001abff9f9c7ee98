using System;

/// <summary>
/// A range of whole numbers from _Min to _Max.
/// </summary>
[Serializable]
public class IntRange
{
    public int _Min;
    public int _Max;

    public IntRange() { }

    public IntRange(int inMin, int inMax)
    {
        _Min = inMin;
        _Max = inMax;
    }
}
