/// <summary>
/// Who asks for a sync: the signed-in players' ids and tokens of Game Center, Facebook and Google.
/// </summary>
public class SyncRequestInfo
{
    public string GameCenterPlayerId { get; set; }
    public string FacebookUserId { get; set; }
    public string FacebookAccessToken { get; set; }
    public string GooglePlayerId { get; set; }
    public string GoogleIdToken { get; set; }
}
