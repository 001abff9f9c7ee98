using System;
using UnityEngine;

/// <summary>
/// One level's button on the career map, on its marker of a CareerStage. Shows the level number and
/// whether it is locked; a press on an unlocked level is reported with its (0-based) index.
/// _Ball is the level's ball, hidden while a bag stands on the slot.
/// </summary>
public class MapSlot : MonoBehaviour
{
    public event Action<int> OnMatchSlotPressed;

    public GameObject _Ball;
    public UILabel _LevelLabel;
    public GameObject _LockedObject;
    public GameObject _CurrentLevelObject;

    int mLevelIndex = -1;
    Transform mNextMarker;

    public int pLevelIndex
    {
        get { return mLevelIndex; }
    }

    /// <summary>The marker of the level after this one, null on the last.</summary>
    public Transform pNextMarker
    {
        get { return mNextMarker; }
    }

    public void Init(int inLevelIndex, Transform inNextMarker)
    {
        mLevelIndex = inLevelIndex;
        mNextMarker = inNextMarker;
        if (_LevelLabel != null)
        {
            _LevelLabel.text = (inLevelIndex + 1).ToString();
        }
        Refresh();
    }

    /// <summary>
    /// Shows the slot as locked, or as the level to play next.
    /// </summary>
    public void Refresh()
    {
        bool unlocked = CareerMap.IsLevelUnlocked(mLevelIndex);
        if (_LockedObject != null)
        {
            _LockedObject.SetActive(!unlocked);
        }
        if (_CurrentLevelObject != null)
        {
            _CurrentLevelObject.SetActive(unlocked && !CareerMap.IsLevelUnlocked(mLevelIndex + 1));
        }
    }

    void OnClick()
    {
        if (CareerMap.IsLevelUnlocked(mLevelIndex) && OnMatchSlotPressed != null)
        {
            OnMatchSlotPressed(mLevelIndex);
        }
    }
}
