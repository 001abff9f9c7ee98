/*
 * Serializable group of scene objects and an amount widget for one mini-game milestone.
 */
using UnityEngine;

namespace SelneRa
{
    [System.Serializable]
    public class MiniGameMilestoneData
    {
        public GameObject _UnAttempted;
        public GameObject _Completed;
        public GameObject _TakingShot;

        public GameObject _ContainerBag;
        public CGWidget _WinningAmount;

    }
}
