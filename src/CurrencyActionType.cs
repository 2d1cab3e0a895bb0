/// <summary>
/// Four kinds of currency change: gaining or spending, each plain or multiplied.
/// </summary>
public enum CurrencyActionType
{
    Gain,
    Spend,
    MultiplyGain,
    MultiplySpend
}
