/// <summary>
/// Only Consumable products can be bought again; a durable bundle rewards once (GameService.IAPBought).
/// </summary>
public enum IAPType
{
    Consumable,
    durable
}
