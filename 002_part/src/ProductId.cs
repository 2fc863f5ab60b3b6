/// <summary>
/// The products sold for money.
/// </summary>
public enum ProductId
{
    CoinPack1,
    CoinPack2,
    CoinPack3,
    SupplyPack,
    LegendaryBoxes1,
    LegendaryBoxes2,
    LegendaryBoxes3
}
