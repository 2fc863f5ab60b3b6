/// <summary>
/// A discount's element that offers a shop bundle.
/// </summary>
public class DiscountShopBundle
{
    public DiscountShopBundle(Shop.ShopBundleType bundle)
    {
        Bundle = bundle;
    }

    public Shop.ShopBundleType Bundle { get; private set; }
}
