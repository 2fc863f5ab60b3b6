public enum InGameCurrencies
{
    None = 0,
    Coins
}
