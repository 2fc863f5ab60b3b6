using System;
using System.Collections.Generic;

/// <summary>
/// What KTPlayDeeplink needs of KTPlay: the real manager or, outside production, KTPlayFakeManager.
/// </summary>
public interface IKTPlayManager
{
    event Action NowAvailableChanged;
    event Action NowKTPlayShowingChanged;

    Dictionary<string, string> GameDeepLinkToKTplayID { get; }

    bool NowKTPlayShowing { get; }

    bool NowKTPlayEnabled { get; }

    bool ObjectInstantiated { get; }

    bool SupportedEnviroment { get; }

    KTPlayStarter InstantiateKTP();

    void OpenDeepLink(string deeplinkID);
}
