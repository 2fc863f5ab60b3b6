/*
 * Each time this welcome window is shown, it stores the server day and event version on the event
 * manager and counts the showing; its close button closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Welcomes the player to the weekly event; shown once a day (WeeklyEventManager.NeedShowScreen).
/// </summary>
public class WeeklyEventWelcomeScreen : WindowMenu
{
    [SerializeField]
    private Button closeButton;

    protected override void Awake()
    {
        base.Awake();
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    public override void Show()
    {
        base.Show();
        var manager = WeeklyEventManager.Instance;
        // .Date drops the time of day, so the value stored is midnight of the server day.
        manager.LastScreenPresentationDate = ConfigAndDateLoader.Instance.NTPBasedDate.Date;
        manager.LastScreenPresentationVersion = WeeklyEventManager.WeeklyEventVersion;
        manager.PresentationsAmount++;
    }

    private void OnCloseClicked()
    {
        RaiseMenuClosed();
    }
}
