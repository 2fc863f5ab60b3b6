namespace UI.Blockers
{
    /// <summary>
    /// The map's menu that the store shows over the screen while a purchase is under way
    /// (MenuManager hands it to Billing.StoreService).
    /// </summary>
    public class InAppUIBlocker : WindowMenu
    {
    }
}
