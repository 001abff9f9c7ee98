using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level's slot on the career map panel (CareerMapPanel.matchList). Slots list themselves in
/// matchList in level order when they wake; the panel marks the level to play next and plays the
/// "Achieved" animation on the level just won.
/// </summary>
public class MatchSlot : MonoBehaviour
{
    /// <summary>0-based career level of the slot.</summary>
    public int _MatchIndex;
    public GameObject _CurrentLevelObject;
    public GameObject _AchievedObject;

    void Awake()
    {
        if (CareerMapPanel.matchList == null)
        {
            CareerMapPanel.matchList = new List<MatchSlot>();
        }
        if (!CareerMapPanel.matchList.Contains(this))
        {
            int index = CareerMapPanel.matchList.FindIndex(s => s == null || s._MatchIndex > _MatchIndex);
            if (index < 0)
            {
                CareerMapPanel.matchList.Add(this);
            }
            else
            {
                CareerMapPanel.matchList.Insert(index, this);
            }
        }
    }

    void OnDestroy()
    {
        if (CareerMapPanel.matchList != null)
        {
            CareerMapPanel.matchList.Remove(this);
        }
    }

    public int GetMatchIndex()
    {
        return _MatchIndex;
    }

    /// <summary>
    /// Marks (or unmarks) the slot as the level the player stands on.
    /// </summary>
    public void SetCurrentLevelStanding(bool inIsCurrent)
    {
        if (_CurrentLevelObject != null)
        {
            _CurrentLevelObject.SetActive(inIsCurrent);
        }
    }

    /// <summary>
    /// Once the "Achieved" animation is over the slot shows the level as won.
    /// </summary>
    public void OnAnimDone(string inAnimName)
    {
        if (inAnimName == "Achieved" && _AchievedObject != null)
        {
            _AchievedObject.SetActive(true);
        }
    }
}
