/// <summary>
/// The game's local notifications. The app was launched from one when LaunchNotificationToHandle
/// is not None, until the map handles it; scheduling them comes with the notifications.
/// </summary>
public class NotificationManager
{
    private static readonly NotificationManager instance = new NotificationManager();

    public static NotificationManager Instance
    {
        get { return instance; }
    }

    public NotificationType LaunchNotificationToHandle { get; private set; }

    public void SetLaunchNotificationHandled()
    {
        LaunchNotificationToHandle = NotificationType.None;
    }
}
