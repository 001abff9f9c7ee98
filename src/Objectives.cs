using System;
using System.Collections.Generic;

/// <summary>
/// The objective rows of the match HUD's objective table: one widget per objective slot and the
/// "completed" mark of each.
/// </summary>
[Serializable]
public class Objectives
{
    public List<CGWidget> _Objectives = new List<CGWidget>();
    public List<CGWidget> _ObjectiveComplete = new List<CGWidget>();

    public int Count
    {
        get { return _Objectives != null ? _Objectives.Count : 0; }
    }

    public CGWidget this[int inIndex]
    {
        get { return _Objectives[inIndex]; }
    }
}
