using System;
using UnityEngine;

/// <summary>
/// The results of one round on the fail panel: the round's kind (kicks or timer) and what was
/// left of it, up to three objectives each with its widget, "completed" mark and fill bar, and
/// whether the round was won or lost.
/// </summary>
[Serializable]
public class RoundObjectives
{
    public GameObject _ParentContainer;
    public Animation _Container;
    public UIGrid _Grid;
    public GameObject _RoundComplete;
    public GameObject _RoundFailed;

    /// <summary>
    /// The round's kind: kicks or timer, with the kicks or time that were set for it.
    /// </summary>
    public CGWidget _ShootTypeWidget;
    public CGWidget _TimerTypeWidget;

    public CGWidget _Objective1;
    public CGWidget _Objective1_Completed;
    public UISprite _Objective1_Filler;
    public CGWidget _Objective2;
    public CGWidget _Objective2_Completed;
    public UISprite _Objective2_Filler;
    public CGWidget _Objective3;
    public CGWidget _Objective3_Completed;
    public UISprite _Objective3_Filler;

    /// <summary>
    /// Hides the round's results.
    /// </summary>
    public void Deactivate()
    {
        if (_ParentContainer != null)
            _ParentContainer.SetActive(false);
    }

    /// <summary>
    /// Shows the widget of the round's kind with inValue (kicks, or "mm:ss"), hiding the other.
    /// </summary>
    public void SetTypeWidget(Quest_Type inType, string inValue)
    {
        bool timer = inType == Quest_Type.TIMER;
        CGWidget shown = timer ? _TimerTypeWidget : _ShootTypeWidget;
        CGWidget hidden = timer ? _ShootTypeWidget : _TimerTypeWidget;

        if (hidden != null)
            hidden.gameObject.SetActive(false);
        if (shown != null)
        {
            shown.gameObject.SetActive(true);
            shown.SetText(inValue, true);
        }

        if (_Grid != null)
            _Grid.Reposition();
    }
}
