using System.Collections;

/// <summary>
/// A/B testing of configs: when active, the config comes from the test's own URL and its backup is
/// kept under the test's name. No A/B test is assigned in this program, so it stays inactive.
/// </summary>
public class WebConfigABTest
{
    private static readonly WebConfigABTest instance = new WebConfigABTest();

    public static WebConfigABTest Instance
    {
        get { return instance; }
    }

    public string ConfigName { get; private set; }

    public string Url { get; private set; }

    public bool IsABTestingActive
    {
        get { return Url != null; }
    }

    public bool NeedRequestABConfigUrl
    {
        get { return false; }
    }

    public IEnumerator CoRequestABTestingConfigUrl()
    {
        yield break;
    }
}
