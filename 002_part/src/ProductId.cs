/// <summary>
/// The products sold for money; the store knows each by its name. A shop bundle's product is
/// "ShopBundle_" and the bundle's type.
/// </summary>
public enum ProductId
{
    CoinPack1,
    CoinPack2,
    CoinPack3,
    SupplyPack,
    LegendaryBoxes1,
    LegendaryBoxes2,
    LegendaryBoxes3,
    ShopBundle_Starter,
    ShopBundle_Swat,
    ShopBundle_Circus,
    ShopBundle_CoinsBundle1,
    ShopBundle_CoinsBundle2,
    ShopBundle_CoinsBundle3,
    ShopBundle_CoinsBundle4,
    ShopBundle_CoinsBundle5,
    ShopBundle_PremBundle1,
    ShopBundle_PremBundle2,
    ShopBundle_PremBundle3,
    ShopBundle_PremBundle4,
    ShopBundle_PremBundle5
}
