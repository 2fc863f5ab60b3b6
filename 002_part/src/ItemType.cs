/// <summary>
/// The kinds of items a random reward element may pick.
/// </summary>
public enum ItemType
{
    CommonItem
}
