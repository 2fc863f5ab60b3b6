/// <summary>
/// The currencies a reward can hold; a reward string names them in lower case ("coins 100").
/// </summary>
public enum InGameCurrencies
{
    None,
    NOT_SET = None,
    Coins,
    Prem
}
