using UnityEngine;

/// <summary>
/// A promotion of another app: the texts of its menu (localization keys) and the link it opens.
/// After its menu has shown, it waits to be shown later.
/// </summary>
public class CrossPromoQuest
{
    public enum PromoType
    {
        Menu
    }

    private readonly string titleKey;
    private readonly string descriptionKey;
    private readonly string buttonTextKey;
    private readonly string link;

    public CrossPromoQuest(PromoType type, string titleKey, string descriptionKey, string buttonTextKey, string link)
    {
        Type = type;
        this.titleKey = titleKey;
        this.descriptionKey = descriptionKey;
        this.buttonTextKey = buttonTextKey;
        this.link = link;
    }

    public PromoType Type { get; private set; }

    public bool IsWaitingToShowLater { get; private set; }

    public string GetTitle()
    {
        return LocalizationManager.Instance.Get(titleKey);
    }

    public string GetDescription()
    {
        return LocalizationManager.Instance.Get(descriptionKey);
    }

    public string GetButtonText()
    {
        return LocalizationManager.Instance.Get(buttonTextKey);
    }

    public void MenuShowed()
    {
        Analytics.Instance.LogEventCrossPromoShowed(Type);
    }

    public void ShowLater()
    {
        IsWaitingToShowLater = true;
    }

    public void OpenLink()
    {
        Analytics.Instance.LogEventOpenCrossPromoLink(Type);
        Application.OpenURL(link);
    }
}
