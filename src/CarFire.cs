/*
 * Starts and stops a fire particle effect when an object tagged with triggerTag hits any of the
 * listed collision announcers. The fire starts on a hit while the fire ball powerup is active, or
 * on the hit that brings a collider's hit points to zero. A hit while already burning and the
 * freeze ball powerup is active puts it out, and so does the end or deinit of a match, through
 * Reset. The triggered flag links the collision handler and Reset, so each start is paired with
 * one stop.
 */
using UnityEngine;

public class CarFire : BaseBehaviour
{
    [System.Serializable]
    public class ColliderObject
    {
        public CollisionAnnouncer collider;
        /// <summary>
        /// With the default -1, or with 0, the hit-point rule never fires for this collider, so
        /// only the fire ball powerup can start the fire from it. With 3, the third qualifying hit
        /// starts it.
        /// </summary>
        public int _HitPoints = -1;
    }

    public ColliderObject[] colliders;
    public ParticleSystem fireParticles;
    private bool ready = false;
    private bool triggered = false;
    public string triggerTag = "Ball";
    
    /// <summary>
    /// Passed as the withChildren argument of Play and Stop, so child particle systems are included
    /// only when fireParticles has child transforms. It is false when fireParticles is unassigned.
    /// </summary>
    private bool ParticlesHasChildren
    {
        get
        {
            if(fireParticles == null) { return false; }
            return fireParticles.transform.childCount > 0;
        }
    }

    void Awake()
    {
        foreach(ColliderObject colObj in colliders)
        {
            // Every entry must have its collider assigned, or this line throws when Awake runs.
            colObj.collider.OnCollision += this.HandleOnCollision;
        }

        FireBall.OnInitialize += HandleOnInitialize;
        MatchLogic.OnMatchEnded += HandleOnMatchEnded;
        MatchLogic.OnDeinit += HandleOnMatchEnded;
    }

    void OnDestroy()
    {
        // The events are static, so without unsubscribing they would keep calling into this
        // destroyed component.
        FireBall.OnInitialize -= HandleOnInitialize;
        MatchLogic.OnMatchEnded -= HandleOnMatchEnded;
        MatchLogic.OnDeinit -= HandleOnMatchEnded;
    }

    void HandleOnMatchEnded()
    {
        Reset();
    }

    void HandleOnInitialize()
    {
        ready = true;
    }

    /// <summary>
    /// Rules are checked in order: fire ball, then freeze ball, then hit points. The loop stops at
    /// the first triggerTag contact that matches one of them. With _HitPoints 2, the first hit sets
    /// it to 1 and nothing plays; the second sets it to 0 and starts the fire.
    /// </summary>
    void HandleOnCollision(Collision col, GameObject go)
    {
        bool emitParticles = false;
        bool resetParticles = false;
        bool subtractHitPoints = false;

        // Null when go is not in colliders, and then the hit-point rule is skipped.
        ColliderObject colObj = this.GetColliderObject(go);

        for (int i = 0; i < col.contacts.Length; i++)
        {
            if (col.contacts[i].otherCollider.tag == triggerTag)
            {
                if (!triggered && PowerupManager.PowerupIsActive(PowerupType.FireBall))
                {
                    emitParticles = true;
                    break;
                }

                if (triggered && PowerupManager.PowerupIsActive(PowerupType.FreezeBall))
                {
                    resetParticles = true;
                    break;
                }

                if (colObj != null && colObj._HitPoints > 0 && !triggered)
                {
                    colObj._HitPoints--;
                    // True only on the hit that lands exactly on zero; once triggered, hit points
                    // stop decreasing.
                    subtractHitPoints = (colObj._HitPoints == 0);                        
                    break;
                }
            }
        }

        if (emitParticles || subtractHitPoints)
        {
            triggered = true;
            fireParticles.Play(ParticlesHasChildren);
        }
        else if (resetParticles)
        {
            Reset();
        }
    }

    ColliderObject GetColliderObject(GameObject go)
    {
        if (colliders != null && colliders.Length > 0)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                // Matches on object identity, so the announcer's own GameObject must be the one
                // passed to the handler.
                if (object.ReferenceEquals(colliders[i].collider.gameObject, go))
                {
                    return colliders[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The triggered guard means Stop runs once per started fire, and repeated resets from match
    /// end and deinit do nothing.
    /// </summary>
    public void Reset()
    {
        if (triggered)
        {
            triggered = false;
            fireParticles.Stop(ParticlesHasChildren);            
        }
    }
}
