/// <summary>
/// One card of an UpgradeableMenu: the essence (unit) it shows.
/// </summary>
public abstract class UpgradeableContent<T> : CommonContent
{
    public T EssenceId { get; set; }
}
