using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The frame rate: high while any animation asks for it (each request by its key), low otherwise.
/// </summary>
public class FpsManager
{
    private const int HighFps = 60;
    private const int LowFps = 30;

    private static readonly FpsManager instance = new FpsManager();

    private readonly List<string> highFpsRequests = new List<string>();

    public static FpsManager Instance
    {
        get { return instance; }
    }

    public void PushHighFps(string key)
    {
        highFpsRequests.Add(key);
        Application.targetFrameRate = HighFps;
    }

    public void PopFps(string key)
    {
        highFpsRequests.Remove(key);
        Application.targetFrameRate = highFpsRequests.Count > 0 ? HighFps : LowFps;
    }
}
