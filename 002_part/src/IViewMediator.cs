/// <summary>
/// What PVPMenu's views ask of it.
/// </summary>
public interface IViewMediator
{
    void BeginFightUser(string userId, string nick);
    void BeginFightRoom();
    void EditDeck();
    void RewardClaimed();
    void SaveDeck();
    void CancelSaveDeck();
    void GetStatus();
}
