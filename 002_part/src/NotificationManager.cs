/// <summary>
/// The game's local notifications. The app was launched from one when LaunchNotificationToHandle
/// is not None, until the map handles it; nothing is scheduled on the device.
/// </summary>
public class NotificationManager
{
    private static readonly NotificationManager instance = new NotificationManager();

    public static NotificationManager Instance
    {
        get { return instance; }
    }

    public NotificationType LaunchNotificationToHandle { get; private set; }

    private readonly System.Collections.Generic.List<NotificationType> scheduled = new System.Collections.Generic.List<NotificationType>();

    public void ClearNotifications()
    {
        scheduled.Clear();
    }

    public void PrintLocalNotifications()
    {
        UnityEngine.Debug.Log("NotificationManager: " + string.Join(", ", scheduled));
    }

    public void ScheduleNotificationsAndUpdateBadgeNumber()
    {
        scheduled.Clear();
        scheduled.Add(NotificationType.None);
    }

    public void SetLaunchNotificationHandled()
    {
        LaunchNotificationToHandle = NotificationType.None;
    }
}
