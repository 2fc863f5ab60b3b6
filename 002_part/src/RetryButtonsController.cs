/// <summary>
/// A battle menu's retry of the campaign battle: for its fuel cost, or, when the fuel is short, for
/// watching an ad to its end. The battle starts again with the same settings; PVP offers no retry.
/// </summary>
public class RetryButtonsController
{
    private readonly RetryStaminaButton staminaButton;
    private readonly RetryVideoButton videoButton;
    private readonly CommonMenu menu;

    /// <summary>
    /// The retry's fuel cost, set by Init; UpdateButtons compares it with the current fuel.
    /// </summary>
    private int stamina;
    private bool isCampaign;

    public RetryButtonsController(RetryStaminaButton staminaButton, RetryVideoButton videoButton, CommonMenu menu)
    {
        this.staminaButton = staminaButton;
        this.videoButton = videoButton;
        this.menu = menu;
    }

    /// <summary>
    /// Call this before UpdateButtons, which reads both values.
    /// </summary>
    public void Init(int stamina, bool isCampaign)
    {
        this.stamina = stamina;
        this.isCampaign = isCampaign;
    }

    public void Subscribe()
    {
        staminaButton.Button.onClick.AddListener(OnStaminaClicked);
        videoButton.Button.onClick.AddListener(OnVideoClicked);
        StaminaManager.Instance.StaminaChanged += UpdateButtons;
    }

    public void Unsubscribe()
    {
        staminaButton.Button.onClick.RemoveListener(OnStaminaClicked);
        videoButton.Button.onClick.RemoveListener(OnVideoClicked);
        StaminaManager.Instance.StaminaChanged -= UpdateButtons;
        // This also drops a pending ad callback; removing a handler that was never added changes
        // nothing.
        AdBreakManager.Instance.AdFinished -= OnAdFinished;
    }

    public void UpdateButtons()
    {
        // Example: a cost of 5 with 3 fuel gives canPay false, so in a campaign the fuel button
        // shows disabled and the video button appears; outside a campaign both are hidden.
        bool canPay = StaminaManager.Instance.Stamina >= stamina;
        staminaButton.gameObject.SetActive(isCampaign);
        staminaButton.SetCost(stamina, canPay);
        videoButton.gameObject.SetActive(isCampaign && !canPay);
    }

    private void OnStaminaClicked()
    {
        StaminaManager.Instance.Remove(stamina);
        Retry();
    }

    private void OnVideoClicked()
    {
        menu.Lock();
        // The handler is added before ShowAd so that a finish raised during the call is still
        // heard.
        AdBreakManager.Instance.AdFinished += OnAdFinished;
        AdBreakManager.Instance.ShowAd();
    }

    private void OnAdFinished()
    {
        // The handler is removed first so that one click gets one callback; an ad that wasn't
        // shown to its end unlocks the menu for another try.
        AdBreakManager.Instance.AdFinished -= OnAdFinished;
        if (AdBreakManager.Instance.IsAdShown)
        {
            Retry();
        }
        else
        {
            menu.Unlock();
        }
    }

    private void Retry()
    {
        menu.Lock();
        GameController.Instance.RetryBattle();
    }
}
