using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 3D career map: the stages (CareerStage children) with their match slots, bags and gates.
/// Every stage adds its slots to MapSlots in level order when it wakes. Init shows the map, puts
/// the player's avatar on the level to play next (walking it there from the previous level when
/// pMovePlayer is set after a win) and opens a bag earned on the level just won. A level can be
/// played once every level before it has been won.
/// </summary>
public class CareerMap : MonoBehaviour
{
    public CareerMapAudioManager _AudioManager;
    public Transform _CameraTransform;

    /// <summary>
    /// Set after a won match that unlocked the next level: the next Init walks the avatar there.
    /// </summary>
    public static bool pMovePlayer = false;

    static List<MapSlot> mMapSlots = new List<MapSlot>();
    static CareerMap mInstance = null;

    List<CareerStage> mStages = new List<CareerStage>();

    public static List<MapSlot> MapSlots
    {
        get { return mMapSlots; }
    }

    public CareerMapAudioManager pAudioManager
    {
        get { return _AudioManager; }
    }

    void Awake()
    {
        mInstance = this;
        if (_AudioManager == null)
        {
            _AudioManager = GetComponentInChildren<CareerMapAudioManager>(true);
        }
        mStages = new List<CareerStage>(GetComponentsInChildren<CareerStage>(true));
        // Each stage's music is the track its part of the map fades in and out.
        for (int i = 0; i < mStages.Count && _AudioManager != null; i++)
        {
            _AudioManager.AddMusic(mStages[i]._Music, i);
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
            mMapSlots.Clear();
        }
    }

    void Update()
    {
        if (_AudioManager != null && _CameraTransform != null && mStages.Count > 0)
        {
            _AudioManager.FadeBGMusic(mStages, _CameraTransform);
        }
    }

    /// <summary>
    /// Hides the map, if there is one.
    /// </summary>
    public static void HideMap()
    {
        if (mInstance != null)
        {
            mInstance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Number of career levels won so far.
    /// </summary>
    static int GetFinishedLevelCount()
    {
        if (StageManager.Instance == null || StageManager.CurrentStageMatchInfo == null)
        {
            return 0;
        }
        return StageManager.CurrentStageMatchInfo.Length;
    }

    /// <summary>
    /// True for every level already won and for the one after the last won (0-based indices).
    /// </summary>
    public static bool IsLevelUnlocked(int inLevelIndex)
    {
        return inLevelIndex >= 0 && inLevelIndex <= GetFinishedLevelCount();
    }

    public void Init()
    {
        gameObject.SetActive(true);
        mStages = new List<CareerStage>(GetComponentsInChildren<CareerStage>(true));

        for (int i = 0; i < mMapSlots.Count; i++)
        {
            if (mMapSlots[i] != null)
            {
                mMapSlots[i].Refresh();
            }
        }

        PlaceAvatar();

        for (int i = 0; i < mStages.Count; i++)
        {
            mStages[i].SetCurrentStandingLevelForBag();
        }
        for (int i = 0; i < mStages.Count; i++)
        {
            if (mStages[i].CheckForBagReward())
            {
                break;
            }
        }
    }

    public void DeInit()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Puts the avatar of the stage holding the next level on that level's slot.
    /// </summary>
    void PlaceAvatar()
    {
        if (mMapSlots.Count == 0)
        {
            pMovePlayer = false;
            return;
        }

        int current = Mathf.Clamp(GetFinishedLevelCount(), 0, mMapSlots.Count - 1);
        MapSlot slot = mMapSlots[current];
        if (slot == null)
        {
            pMovePlayer = false;
            return;
        }

        UIMapAvatarController avatar = slot.GetComponentInParent<UIMapAvatarController>();
        if (avatar != null)
        {
            if (pMovePlayer && current > 0 && mMapSlots[current - 1] != null)
            {
                avatar.MoveAvatar(mMapSlots[current - 1].transform, slot.transform);
            }
            else
            {
                avatar.PlaceAvatar(slot.transform);
            }
        }
        pMovePlayer = false;
    }
}
