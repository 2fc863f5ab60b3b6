/// <summary>
/// The local notifications the game schedules.
/// </summary>
public enum NotificationType
{
    None,
    ClaimTimeBox,
    PVPLeagueEnded,
    PVPLeagueEndedSoon
}
