using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The frame rate: the latest request's while any is held (each by its key), low otherwise.
/// </summary>
public class FpsManager
{
    private const int HighFps = 60;
    private const int LowFps = 30;

    private static readonly FpsManager instance = new FpsManager();

    private readonly List<KeyValuePair<string, int>> requests = new List<KeyValuePair<string, int>>();

    public static FpsManager Instance
    {
        get { return instance; }
    }

    public void PushHighFps(string key)
    {
        PushFps(key, HighFps);
    }

    public void PushFps(string key, int fps)
    {
        requests.Add(new KeyValuePair<string, int>(key, fps));
        Application.targetFrameRate = fps;
    }

    /// <summary>
    /// The latest request still held sets the rate.
    /// </summary>
    public void PopFps(string key)
    {
        requests.RemoveAll(r => r.Key == key);
        Application.targetFrameRate = requests.Count > 0 ? requests[requests.Count - 1].Value : LowFps;
    }
}
