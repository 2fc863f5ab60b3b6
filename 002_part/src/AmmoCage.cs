/// <summary>
/// A weapon's clip: a shot spends its rounds, a reload fills it again.
/// </summary>
public class AmmoCage
{
    public AmmoCage(int size)
    {
        Size = size;
        Current = size;
    }

    public int Size { get; private set; }
    public int Current { get; private set; }
    public float ReloadTime { get; set; }

    public bool Has(int amount)
    {
        return Current >= amount;
    }

    public void Spend(int amount)
    {
        Current = System.Math.Max(0, Current - amount);
    }

    public void Reload()
    {
        Current = Size;
    }

    public AmmoCage Clone()
    {
        return new AmmoCage(Size) { ReloadTime = ReloadTime };
    }
}
