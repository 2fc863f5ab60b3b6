/// <summary>
/// The button an alert's answer reports: Positive for a positive answer, otherwise Negative.
/// </summary>
public enum NativeAlertButton
{
    Positive,
    Negative
}
