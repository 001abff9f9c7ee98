// Stand-in for PhotonStream and PhotonMessageInfo (Photon PUN classic): the stream an observed component
// writes to or reads from in OnPhotonSerializeView, and the sender/time info that comes with an RPC or update.
using System.Collections.Generic;

public class PhotonStream
{
    private readonly bool mWrite;
    private readonly List<object> mData;
    private int mCurrentItem;

    public PhotonStream(bool write, object[] incomingData)
    {
        mWrite = write;
        mData = incomingData == null ? new List<object>() : new List<object>(incomingData);
        mCurrentItem = 0;
    }

    public bool isWriting
    {
        get { return mWrite; }
    }

    public bool isReading
    {
        get { return !mWrite; }
    }

    public int Count
    {
        get { return mData.Count; }
    }

    /// <summary>Index of the next item ReceiveNext will read.</summary>
    public int currentItem
    {
        get { return mCurrentItem; }
    }

    public void SendNext(object obj)
    {
        if (!mWrite)
        {
            UnityEngine.Debug.LogError("Error: you cannot write/send to a stream that is being read. Check isWriting first.");
            return;
        }
        mData.Add(obj);
    }

    public object ReceiveNext()
    {
        if (mWrite)
        {
            UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        if (mCurrentItem >= mData.Count)
        {
            UnityEngine.Debug.LogError("Error: nothing left to read in this stream.");
            return null;
        }
        object obj = mData[mCurrentItem];
        mCurrentItem++;
        return obj;
    }

    public object PeekNext()
    {
        if (mWrite)
        {
            UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        return mCurrentItem < mData.Count ? mData[mCurrentItem] : null;
    }

    public object[] ToArray()
    {
        return mData.ToArray();
    }
}

public struct PhotonMessageInfo
{
    private readonly int mTimeInt;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        mTimeInt = timestamp;
        photonView = view;
    }

    /// <summary>Server time in seconds at which the message was sent.</summary>
    public double timestamp
    {
        get
        {
            uint u = (uint)mTimeInt;
            return u / 1000.0;
        }
    }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", timestamp, sender);
    }
}
