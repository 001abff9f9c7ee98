/*
 * Inspector-editable record pairing a colour with a from/to time range and a clock-sound flag.
 */
using UnityEngine;
using System;

[Serializable]
public class TimerBarColorInfo
{
    public Color _Color;
    public float _FromTime;
    public float _ToTime;
    public bool _PlayClockSfx;
}
