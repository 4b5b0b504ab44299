using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 帧回调
/// </summary>
public delegate void FrameCallback(FrameObject frameObject);

/// <summary>
/// One callback that HjGlobalFrameManager runs: every frames frames, or once after them.
/// </summary>
public class FrameObject
{
    public int id;
    public int frames;
    public int count;
    public GlobalCallback callback;
    public FrameCallback frameCallback;
}

/// <summary>
/// Runs callbacks by frame count, on a GameObject of its own.
/// </summary>
public class HjGlobalFrameManager : MonoBehaviour
{
    private static HjGlobalFrameManager _instance;
    private static int _lastId = 0;

    private List<FrameObject> _list = new List<FrameObject>();

    /// <summary>
    /// Made at first use, and again if its object was destroyed.
    /// </summary>
    public static HjGlobalFrameManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GameObject("HjGlobalFrameManager").AddComponent<HjGlobalFrameManager>();
        }
        return _instance;
    }

    /// <summary>
    /// Runs callback every frames frames until Remove(callback, frames).
    /// </summary>
    public void Add(GlobalCallback callback, int frames)
    {
        _list.Add(new FrameObject { callback = callback, frames = frames });
    }

    public void Remove(GlobalCallback callback, int frames)
    {
        _list.RemoveAll(f => f.callback == callback && f.frames == frames);
    }

    /// <summary>
    /// Runs callback once, frames frames from now; the id returned cancels it.
    /// </summary>
    public int waitForFrames(FrameCallback callback, int frames)
    {
        FrameObject f = new FrameObject { id = ++_lastId, frameCallback = callback, frames = frames };
        _list.Add(f);
        return f.id;
    }

    /// <summary>
    /// Cancels a waitForFrames; an unknown id is ignored.
    /// </summary>
    public void clearFrameInterval(int id)
    {
        _list.RemoveAll(f => f.frameCallback != null && f.id == id);
    }

    void Update()
    {
        foreach (FrameObject f in _list.ToArray())
        {
            if (!_list.Contains(f) || ++f.count < f.frames)
            {
                continue;
            }
            f.count = 0;
            if (f.frameCallback != null)
            {
                _list.Remove(f);
                f.frameCallback(f);
            }
            else
            {
                f.callback();
            }
        }
    }
}
