using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// The config's discounts, one a key: discount_&lt;name&gt; = {"bundle": a Shop.ShopBundleType, or
/// "unit": a unit's type for its coin cost; "percent": the percent off, "start" and "end":
/// "yyyy-MM-dd HH:mm:ss"}. ProcessDiscounts makes the
/// one running at the server date the current one.
/// </summary>
public class DiscountsManager : CommonReader
{
    private static DiscountsManager instance = new DiscountsManager();

    private readonly List<Discount> discounts = new List<Discount>();

    private DiscountsManager() : base("discount_")
    {
    }

    public event Action DiscountChanged = delegate { };

    public static DiscountsManager Instance
    {
        get { return instance; }
    }

    public Discount CurrentDiscount { get; private set; }

    /// <summary>
    /// Zero once the current discount has ended.
    /// </summary>
    public TimeSpan DiscountTimeleft
    {
        get
        {
            var timeleft = CurrentDiscount.EndDate - ConfigAndDateLoader.Instance.NTPBasedDate;
            return timeleft.Ticks > 0 ? timeleft : TimeSpan.Zero;
        }
    }

    /// <summary>
    /// The current discount's percent off, e.g. "-50%".
    /// </summary>
    public string DiscountPercentText
    {
        get { return string.Format("-{0}%", CurrentDiscount.Percent); }
    }

    public override void ClearLoadedItems()
    {
        discounts.Clear();
    }

    public override bool LoadItems(Dictionary<string, object> dict)
    {
        return false;
    }

    public override bool LoadItem(string unparsedKey, object value)
    {
        var item = (Dictionary<string, object>)value;
        object element;
        if (item.ContainsKey("unit"))
        {
            element = new DiscountCoinsUnit(CreatureTemplate.ParseUnit((string)item["unit"]));
        }
        else
        {
            element = new DiscountShopBundle((Shop.ShopBundleType)Enum.Parse(typeof(Shop.ShopBundleType), (string)item["bundle"]));
        }
        discounts.Add(new Discount(element, Convert.ToInt32(item["percent"]), ParseDate(item["start"]), ParseDate(item["end"])));
        return true;
    }

    /// <summary>
    /// The discount running at the server date becomes the current one; none when none runs.
    /// </summary>
    public void ProcessDiscounts()
    {
        var now = ConfigAndDateLoader.Instance.NTPBasedDate;
        CurrentDiscount = discounts.FirstOrDefault(d => d.StartDate <= now && now < d.EndDate);
        DiscountChanged();
    }

    public void RemoveCurrentDiscount()
    {
        CurrentDiscount = null;
        DiscountChanged();
    }

    private static DateTime ParseDate(object value)
    {
        return DateTime.ParseExact((string)value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    public class Discount
    {
        public Discount(object element, int percent, DateTime startDate, DateTime endDate)
        {
            Element = element;
            Percent = percent;
            StartDate = startDate;
            EndDate = endDate;
        }

        /// <summary>
        /// What is offered, e.g. a DiscountShopBundle.
        /// </summary>
        public object Element { get; private set; }

        public int Percent { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }
    }
}
