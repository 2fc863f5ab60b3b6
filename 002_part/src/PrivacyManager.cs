using System;
using UnityEngine;

/// <summary>
/// The player's answer to the privacy terms, kept on the device (PlayerPrefs). Until the player
/// accepts, the state is Undefined.
/// </summary>
public class PrivacyManager
{
    private const string StateKey = "PrivacyManager.State";

    private static readonly PrivacyManager instance = new PrivacyManager();

    public enum State
    {
        Undefined,
        Accepted
    }

    public event Action Accepted = delegate { };

    public static PrivacyManager Instance
    {
        get { return instance; }
    }

    public State PrivacyState
    {
        get { return (State)PlayerPrefs.GetInt(StateKey, (int)State.Undefined); }
    }

    public void Accept()
    {
        PlayerPrefs.SetInt(StateKey, (int)State.Accepted);
        PlayerPrefs.Save();
        Accepted();
    }
}
