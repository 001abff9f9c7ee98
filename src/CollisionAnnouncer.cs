using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes the engine's trigger and collision messages of its object on to listeners: OnTrigger
/// (the other collider, this object's collider) when something enters the trigger, OnCollision
/// (the collision, this object) when something hits it. A collider that entered is announced
/// once until it leaves or the announcer is Reset.
/// </summary>
public class CollisionAnnouncer : MonoBehaviour
{
    public event Action<Collider, Collider> OnTrigger;
    public event Action<Collision, GameObject> OnCollision;

    private readonly List<Collider> mEntered = new List<Collider>();

    /// <summary>
    /// This object's collider.
    /// </summary>
    public Collider collider
    {
        get { return GetComponent<Collider>(); }
    }

    /// <summary>
    /// This object's rigidbody (of the body part, ball or extra ball it sits on).
    /// </summary>
    public Rigidbody rigidbody
    {
        get { return GetComponent<Rigidbody>(); }
    }

    /// <summary>
    /// Forgets which colliders are inside, so the next entry is announced again.
    /// </summary>
    public void Reset()
    {
        mEntered.Clear();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other == null || mEntered.Contains(other))
            return;

        mEntered.Add(other);
        if (OnTrigger != null)
            OnTrigger(other, collider);
    }

    void OnTriggerExit(Collider other)
    {
        mEntered.Remove(other);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (OnCollision != null)
            OnCollision(collision, gameObject);
    }
}
