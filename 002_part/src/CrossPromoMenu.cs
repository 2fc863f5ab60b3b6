/*
 * Shows a cross-promotion quest's texts and lets the player either follow its link or dismiss the
 * menu. Both choices lock the menu and raise the close event. The link opens only once
 * HideFinished fires, and only if the link button was the one pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoMenu : WindowMenu
{
    [SerializeField]
    private Button buttonOpenLink;
    [SerializeField]
    private TextV2 labelTitle;
    [SerializeField]
    private TextV2 labelDescription;
    [SerializeField]
    private TextV2 labelDownload;
    
    private CrossPromoQuest quest;
    private bool openLinkOnHide;

    protected override void Awake()
    {
        base.Awake();
        buttonOpenLink.onClick.AddListener(OnClickButtonLink);
        HideFinished += OnHideMenufinished;
        FullscreenCloseButtonClicked.AddListener(OnFullscreenCloseButtonClicked);
    }

    public void Init(CrossPromoQuest quest)
    {
        this.quest = quest;
    }

    public override void Show()
    {
        base.Show();

        // Show notifies the quest, then resets the flag and the lock left over from the previous
        // close.
        quest.MenuShowed();
        quest.ShowLater();

        openLinkOnHide = false;
        ApplyLocalization();
        Unlock();
    }

    private void ApplyLocalization()
    {
        labelTitle.text = quest.GetTitle();
        labelDescription.text = quest.GetDescription();
        labelDownload.text = quest.GetButtonText();
    }

    private void OnClickButtonLink()
    {
        // Locking blocks further clicks while the menu hides.
        Lock();
        openLinkOnHide = true;
        RaiseMenuClosed();
    }

    private void OnFullscreenCloseButtonClicked()
    {
        Lock();
        openLinkOnHide = false;        
        RaiseMenuClosed();
    }

    private void OnHideMenufinished(CommonMenu menu)
    {
        if (openLinkOnHide)
        {
            quest.OpenLink();
        }
    }
}
