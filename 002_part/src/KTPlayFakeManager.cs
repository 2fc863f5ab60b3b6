/*
 * Implements IKTPlayManager with fixed answers: KTPlay is always enabled and instantiated, and the
 * environment is always supported. The deeplink map comes from KTPlayManager.Instance.
 * OpenDeepLink runs a coroutine that toggles NowKTPlayShowing on and then off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KTPlayFakeManager : IKTPlayManager
{
    public event Action NowAvailableChanged = () => { };
    public event Action NowKTPlayShowingChanged = () => { };

    /// <summary>
    /// Only the empty default handler can be attached during construction, so this raise reaches no
    /// subscriber.
    /// </summary>
    public KTPlayFakeManager()
    {
        NowAvailableChanged();
    }

    public Dictionary<string, string> GameDeepLinkToKTplayID
    {
        get { return KTPlayManager.Instance.GameDeepLinkToKTplayID; }
    }

    public bool NowKTPlayShowing
    {
        get;
        private set;
    }

    public bool NowKTPlayEnabled
    {
        get { return true; }
    }

    public bool ObjectInstantiated
    {
        get { return true; }
    }

    public bool SupportedEnviroment
    {
        get { return true; }
    }

    /// <summary>
    /// Because ObjectInstantiated is always true, KTPlayDeeplink.Open takes the login path and does
    /// not call this.
    /// </summary>
    public KTPlayStarter InstantiateKTP()
    {
        throw new Exception("KTPlayFakeManager shouldn't try to InstantiateKTP");
    }

    public void OpenDeepLink(string deeplinkID)
    {
        Game.Instance.StartCoroutine(KTPlaySimulation());
    }

    /// <summary>
    /// With KTPlayDeeplink listening, the first change moves a Finishing run to InsideKTPlay and
    /// the second moves it to Ready; both waits use scaled game time.
    /// </summary>
    private IEnumerator KTPlaySimulation()
    {
        yield return new WaitForSeconds(2.0f);
        NowKTPlayShowing = true;
        NowKTPlayShowingChanged();

        yield return new WaitForSeconds(5.0f);
        NowKTPlayShowing = false;
        NowKTPlayShowingChanged();
    }
}
