/*
 * Decides the result of each kick on a goal by listening to collider announcers: entering a goal
 * trigger raises OnGoal, while no-goal triggers, or the caller through TriggerMissHelper, raise
 * OnMiss. Results are kept in the static goal and miss flags, which every Goal instance shares,
 * and only the first result after a kick counts until Reset clears it. A kick is judged only after
 * Initialize and SetKickedState(true). After a goal, ShowHitPointSprite maps the goal trigger that
 * fired to a zone index, shows that zone's sprite and reports index + 1 as stars. Some stages
 * switch on extra outer or inner colliders after a goal or a miss.
 */
using UnityEngine;
using Bradadex.PlayerLevelUpNotifier;
using System.Collections.Generic;
using TalmeVia.GamePlay.AimControlSystem;
using System;
using SelneRa;

public class Goal : BaseBehaviour
{
    public static event System.Action<Rigidbody> OnGoal;
    public static event System.Action OnMiss;
    public static event System.Action<GameObject> OnGoalPostCollision;
    public event System.Action OnGoodGoalViz;
	
    public CollisionAnnouncer[] NoGoalTriggerColliders;
    public CollisionAnnouncer[] GoalPostColliders;
    public GameObject _GoalTriggerParent;
    public GameObject[] _TriggeringCollidersParent;
    private CollisionAnnouncer[] mGoalTriggerCollider;
    public CollisionAnnouncer[] OuterColliders;
    public CollisionAnnouncer[] InnerCollider;
    public Collider OuterColliderJunior;
    public Transform bottomCenter, topCenter;
    public GameObject[] hitVisualizationSprites;
    public bool testScene = false;
    /// <summary>
    /// Static, so a reset or result on one Goal is seen by all of them.
    /// </summary>
    [HideInInspector]
    public static bool miss = false, goal = false;
    public float goalHalfWidth = 2.4f;
    
    private bool initialized = false;
    private int missCount = 0;
    private Collider mTriggeredCollider = null;
    private bool trackingMisses = true;
    private bool mKicked = false;	
    /// <summary>
    /// Maps each index of _TriggeringCollidersParent to that parent's child colliders, including
    /// inactive ones. ShowHitPointSprite uses this map to find the zone of the collider that
    /// scored.
    /// </summary>
    private Dictionary<int, List<Collider>> mTriggeringColliders = new Dictionary<int, List<Collider>>();

    public static int _NumberOfBallsForMultiBallPowerUp;
    public static event System.Action<int> OnStarsCollected;

    // Use this for initialization
    void Start()
    {        
        for (int i = 0; i < NoGoalTriggerColliders.Length; i++)
        {
            NoGoalTriggerColliders[i].OnTrigger += TriggerMiss;
        }
        for (int i = 0; i < GoalPostColliders.Length; i++)
        {
            GoalPostColliders[i].OnCollision += OnPostCollision;
        }
        // This array must be filled before the Reset call at the end of Start, because Reset
        // iterates it.
        mGoalTriggerCollider = _GoalTriggerParent.GetComponentsInChildren<CollisionAnnouncer>(true);
        for (int i = 0; i < mGoalTriggerCollider.Length; i++)
        {
            mGoalTriggerCollider[i].OnTrigger += TriggerGoal;
        }
        for (int i = 0; i < _TriggeringCollidersParent.Length; i++)
        {
            mTriggeringColliders.Add(i, new List<Collider>(_TriggeringCollidersParent[i].GetComponentsInChildren<Collider>(true)));
        }
        Reset();
    }

    public void Initialize()
    {
        Reset();
        HideHitPointSprite();
        initialized = true;
    }

    public void Deinitialize()
    {
        initialized = false;
    }

    public void SetKickedState( bool kicked )
    {
        mKicked = kicked;
    }

    void TriggerGoal(Collider other, Collider thisCollider)
    {
        // The first qualifying contact wins. It needs a kick in progress, no result yet, an
        // initialized goal and a non-kinematic rigidbody on the entering collider.
        if (mKicked && !goal && !miss && initialized && other.attachedRigidbody != null && !other.attachedRigidbody.isKinematic)
        {
            mTriggeredCollider = thisCollider;
            goal = true;
            // Deactivating the trigger parent stops any more goal triggers from firing until Reset
            // reactivates it.
            _GoalTriggerParent.SetActive(false);
            Rigidbody ballBody = other.attachedRigidbody;
            if (OnGoal != null)
            {
                OnGoal (ballBody);
            }
            // enable no goal triggers
            try
            {
                // On these stages the outer colliders switch on only once a goal is scored. Reset
                // switches them off again.
                switch (StageManager.currentStage)
                {
                    case Stage.FTUE:
                    case Stage.CityPlayground:
                    case Stage.National:
                    case Stage.International:
                    case Stage.OverSea:
                    case Stage.SnowCliff:
                        for (int i = 0; i < OuterColliders.Length; i++)
                        {
                            OuterColliders[i].collider.enabled = true;
                        }
                        break;
                }
                if (StageManager.currentStage == Stage.CityPlayground)
                {
                    OuterColliderJunior.enabled = true;
                }
            }
            catch
            {
            }
        }
    }

    void TriggerMiss(Collider other, Collider thisCollider)
    {
        TriggerMissHelper();
    }

    void OnPostCollision(Collision collision, GameObject otherObj)
    {
        if( OnGoalPostCollision != null )
        {
            OnGoalPostCollision( otherObj );
        }
    }
	
    /// <summary>
    /// Under MultiBall the miss fires only once missCount reaches 3; for example, three single
    /// misses return, return, then proceed. MultiBallCurveCone waits for
    /// _NumberOfBallsForMultiBallPowerUp misses instead. The count lasts until Reset.
    /// </summary>
    public void TriggerMissHelper( int misses = 1 )
    {
        if (!initialized || !trackingMisses || !mKicked)
            return;
        if (PowerupManager.Instance != null && PowerupManager.PowerupIsActive(PowerupType.MultiBall))
        {
            missCount += misses;
            if (missCount < 3)
                return;
        }

        if (PowerupManager.Instance != null && PowerupManager.PowerupIsActive(PowerupType.MultiBallCurveCone))
        {
            missCount += misses;
            if (missCount < _NumberOfBallsForMultiBallPowerUp)
                return;
        }

        // Because miss is set below, each kick reports at most one miss, and none after a goal.
        if (!goal && !miss)
        {
            //Quest
            QuestManager.Instance.QuestEventMiss();
            if( OnMiss != null )
            {
                OnMiss();
            }
            if (OnStarsCollected != null)
            {
                // A miss reports zero stars through the same event that ShowHitPointSprite uses
                // for a goal.
                OnStarsCollected(0);
            }
            miss = true;
            try
            {
                // Of the listed stages, only International switches on the inner colliders after a
                // miss.
                switch (StageManager.currentStage)
                {
                    case Stage.FTUE:
                        break;
                    case Stage.National:
                        break;
                    case Stage.SnowCliff:
                        break;
                    case Stage.OverSea:
                        break;
                    case Stage.International:
                        for (int i = 0; i < InnerCollider.Length; i++)
                        {
                            InnerCollider[i].collider.enabled = true;
                        }
                        break;
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Returns the goal to its pre-kick state: flags cleared, goal triggers active as triggers, and
    /// the outer, inner and junior colliders disabled.
    /// </summary>
    public void Reset()
    {
        goal = false;
        mKicked = false;
        miss = false;
        missCount = 0;
        trackingMisses = true;
        _GoalTriggerParent.SetActive(true);
        for (int i = 0; i < NoGoalTriggerColliders.Length; i++)
        {
            NoGoalTriggerColliders[i].collider.isTrigger = true;
            NoGoalTriggerColliders[i].Reset();
        }
        for (int i = 0; i < mGoalTriggerCollider.Length; i++)
        {
            mGoalTriggerCollider[i].collider.isTrigger = true;
            mGoalTriggerCollider[i].Reset();
        }
        for (int i = 0; i < OuterColliders.Length; i++)
        {
            OuterColliders[i].collider.enabled = false;
            OuterColliders[i].Reset();
        }
        for (int i = 0; i < InnerCollider.Length; i++)
        {
            InnerCollider[i].collider.enabled = false;
            InnerCollider[i].Reset();
        }
        OuterColliderJunior.enabled = false;
    }
	
    /// <summary>
    /// Finds the zone group that holds the collider which scored and returns index + 1 stars. For
    /// example, a collider in group 1 shows sprite 1 and gives 2 stars, while group 2 gives 3 stars
    /// and also raises OnGoodGoalViz. With no match the result is 0, no event is raised and no
    /// sprite is shown.
    /// </summary>
    public int ShowHitPointSprite( Vector3 posLocal, Vector3 posWorld )
    {
        if( hitVisualizationSprites.Length == 0 )
            return 0;	//no viz, no stars
		
        int index = -1;
        // The keys are 0 to Count - 1 exactly as Start added them, so iterating by count visits
        // every group in order.
        for( int i = 0; i < mTriggeringColliders.Keys.Count; ++i )
        {
            if( mTriggeringColliders.ContainsKey( i ) )
            {
                if( mTriggeringColliders[i].Contains( mTriggeredCollider ) )
                {
                    index = i;
                    break;
                }
            }
        }
        ShowHitPointSpriteAtIndex( index );
        if( index >= 0 )
        {
            if( index == 2 && OnGoodGoalViz != null )
                OnGoodGoalViz();
            if (OnStarsCollected != null)
            {
                OnStarsCollected(index + 1);
            }
            return index + 1;
        }
        return 0;
    }
	
    public void ShowHitPointSpriteAtIndex( int triggeredIndex )
    {
        // In a free-kick match the sprite stays hidden, but ShowHitPointSprite still returns and
        // reports the stars.
        if(StageManager.Instance == null || (StageManager.Instance != null && StageManager.CurrentMatchType != MatchData.Type.FREEKICK))
        {
            if( triggeredIndex >= 0 && triggeredIndex < hitVisualizationSprites.Length && hitVisualizationSprites[ triggeredIndex ] != null )
                hitVisualizationSprites[ triggeredIndex ].SetActive( true );
        }
    }
		
    public void HideHitPointSprite()
    {
        for( int i = 0; i < hitVisualizationSprites.Length; ++i )
        {
            if( hitVisualizationSprites[ i ] != null )
                hitVisualizationSprites[ i ].SetActive( false );
        }
    }
}
