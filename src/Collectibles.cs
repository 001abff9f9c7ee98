using System;
using UnityEngine;

/// <summary>
/// A collectible floating over the field (target board, timer, score, gift...). Once set up it
/// swings along its direction and bobs; when a kicked ball flies through it, it is collected: the
/// quest (or free-kick game) is told, OnCollectCollectible raised and the item disappears.
/// </summary>
public class Collectibles : MonoBehaviour
{
    public event Action<CollectibleData> OnCollectCollectible;

    public GameObject _CollectEffect;

    private CollectibleData mData;
    private Action<CollectibleData> mOnCollected;
    private ScenarioLogic mScenarioLogic;
    private bool mCollected;
    private float mStartTime;

    public CollectibleType pCollectibleType
    {
        get { return mData != null ? mData._Type : CollectibleType.NONE; }
    }

    public bool pIsCollected
    {
        get { return mCollected; }
    }

    /// <summary>
    /// Places the item at its data's starting position; inOnCollected is called when it is hit.
    /// </summary>
    public void Init(CollectibleData inData, Action<CollectibleData> inOnCollected, ScenarioLogic inScenarioLogic)
    {
        mData = inData;
        mOnCollected = inOnCollected;
        mScenarioLogic = inScenarioLogic;
        mCollected = false;
        mStartTime = Time.time;

        if (_CollectEffect != null)
            _CollectEffect.SetActive(false);
        if (mData != null)
            transform.position = mData._StartingPosition;
    }

    void Update()
    {
        if (mData == null || mCollected)
            return;

        // Swings one unit each way along the direction, and bobs by _FloatingValues.x at
        // _FloatingValues.y cycles a second.
        float t = Time.time - mStartTime;
        Vector3 swing = mData._MovementDirection * Mathf.Sin(t * mData._Speed * 2f * Mathf.PI);
        Vector3 bob = Vector3.up * (mData._FloatingValues.x * Mathf.Sin(t * mData._FloatingValues.y * 2f * Mathf.PI));
        transform.position = mData._StartingPosition + swing + bob;
    }

    void OnTriggerEnter(Collider other)
    {
        if (mCollected || mData == null || other == null)
            return;

        Rigidbody body = other.attachedRigidbody;
        if (body == null || body.isKinematic)
            return;

        Collect();
    }

    void Collect()
    {
        mCollected = true;

        if (mOnCollected != null)
            mOnCollected(mData);

        if (OnCollectCollectible != null)
            OnCollectCollectible(mData);

        SimulteOnCollectEffects();
    }

    /// <summary>
    /// Plays the collect effect and hides the item (also for a collect seen on the other side of
    /// a multiplayer match).
    /// </summary>
    public void SimulteOnCollectEffects()
    {
        mCollected = true;
        if (_CollectEffect != null)
        {
            _CollectEffect.transform.parent = transform.parent;
            _CollectEffect.SetActive(true);
        }
        gameObject.SetActive(false);
    }
}
