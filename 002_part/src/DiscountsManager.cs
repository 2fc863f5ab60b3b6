using System;
using System.Collections.Generic;

/// <summary>
/// The running discount. No discount runs yet: discounts come with the offers.
/// </summary>
public class DiscountsManager : CommonReader
{
    private static readonly DiscountsManager instance = new DiscountsManager();

    private DiscountsManager() : base("discount_")
    {
    }

    public static DiscountsManager Instance
    {
        get { return instance; }
    }

    public Discount CurrentDiscount { get; private set; }

    public TimeSpan DiscountTimeleft
    {
        get { return CurrentDiscount.EndDate - ConfigAndDateLoader.Instance.NTPBasedDate; }
    }

    public override void ClearLoadedItems()
    {
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return true;
    }

    /// <summary>
    /// Ends the running discount once its time is up.
    /// </summary>
    public void ProcessDiscounts()
    {
        if (CurrentDiscount != null && DiscountTimeleft <= TimeSpan.Zero)
        {
            RemoveCurrentDiscount();
        }
    }

    public void RemoveCurrentDiscount()
    {
        CurrentDiscount = null;
    }

    public class Discount
    {
        /// <summary>
        /// What is offered, e.g. a DiscountShopBundle.
        /// </summary>
        public object Element { get; private set; }

        public DateTime EndDate { get; private set; }
    }
}
