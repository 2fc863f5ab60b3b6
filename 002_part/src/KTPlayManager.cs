using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// KTPlay, the in-game community. Its SDK is not part of this build, so the environment is
/// unsupported: the feature is off, and a deeplink opened through Deeplink fails with
/// InvalidEnviroment (outside production MapLoader opens it through KTPlayFakeManager instead).
/// </summary>
public class KTPlayManager : CommonReader, IKTPlayManager
{
    private static readonly KTPlayManager instance = new KTPlayManager();

    public event Action NowAvailableChanged = delegate { };
    public event Action NowKTPlayShowingChanged = delegate { };

    private KTPlayManager() : base("ktplay_")
    {
        GameDeepLinkToKTplayID = new Dictionary<string, string>();
        Deeplink = new KTPlayDeeplink(this);
    }

    public static KTPlayManager Instance
    {
        get { return instance; }
    }

    public KTPlayDeeplink Deeplink { get; private set; }

    /// <summary>
    /// The game's deeplink ids (e.g. SetDiscussion_7) to KTPlay's (ktplay_deeplinks in the config).
    /// </summary>
    public Dictionary<string, string> GameDeepLinkToKTplayID { get; private set; }

    public bool SupportedEnviroment
    {
        get { return false; }
    }

    public bool IsFeatureAvailable
    {
        get { return SupportedEnviroment; }
    }

    public bool WasSuccessLoginBeforeShow { get; private set; }

    public bool NowKTPlayShowing { get; private set; }

    public bool NowKTPlayEnabled { get; private set; }

    public bool ObjectInstantiated { get; private set; }

    /// <summary>
    /// Messages that are not important are logged only outside production.
    /// </summary>
    public static void Log(string message, bool important = true)
    {
        if (important || !Game.IsProduction)
        {
            Debug.Log("KTPlay: " + message);
        }
    }

    public override void ClearLoadedItems()
    {
        GameDeepLinkToKTplayID.Clear();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        var deeplinks = GetPrefixedValue(dict, "deeplinks") as Dictionary<string, object>;
        if (deeplinks != null)
        {
            foreach (var pair in deeplinks)
            {
                GameDeepLinkToKTplayID[pair.Key] = Convert.ToString(pair.Value);
            }
        }
        return true;
    }

    public void TryInstantiateKTplayObject(KTPlayStarter.OnCompleteBehaviour onComplete)
    {
        if (IsFeatureAvailable && !ObjectInstantiated)
        {
            InstantiateKTP();
        }
    }

    public void ReActivate()
    {
        if (IsFeatureAvailable)
        {
            NowAvailableChanged();
        }
    }

    public KTPlayStarter InstantiateKTP()
    {
        throw new InvalidOperationException("KTPlay is not supported here");
    }

    public void OpenDeepLink(string deeplinkID)
    {
        throw new InvalidOperationException("KTPlay is not supported here");
    }
}
