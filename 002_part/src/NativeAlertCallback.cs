/// <summary>
/// Called with the tapped button when the user answers the alert it was queued with.
/// </summary>
public delegate void NativeAlertCallback(NativeAlertButton button);
