// Stand-in for Photon PUN's PhotonStream (the Photon SDK is not available here): the values that
// OnPhotonSerializeView writes on the owner's side and reads, in the same order, on the others.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
    readonly bool write;
    readonly List<object> data;
    int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    public int Count
    {
        get { return data.Count; }
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("PhotonStream.SendNext: this stream is being read, not written");
            return;
        }
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("PhotonStream.ReceiveNext: this stream is being written, not read");
            return null;
        }
        if (readIndex >= data.Count)
        {
            throw new IndexOutOfRangeException("PhotonStream: all " + data.Count + " values were read already");
        }
        return data[readIndex++];
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}
