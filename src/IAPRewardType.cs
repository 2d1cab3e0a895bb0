/// <summary>
/// Names are written in the data as "&lt;type&gt;X&lt;amount&gt;" (IAPReward.parseIAPReward).
/// </summary>
public enum IAPRewardType
{
    none,
    addToGems,
    addToShoeboxes,
    addToTime,
    multiplyCoins,
    multiplySeeds,
    multiplySun,
    multiplyCloud,
    shoeboxFromAdChanceTo,
    multiplyGems
}
