/// <summary>
/// The kinds of tutorial goal, in the order the tutorial gives them.
/// </summary>
public enum GoalType
{
    unlock,
    collectCoins,
    collectCoins2,
    plantCarrots,
    automateCarrots,
    harvest,
    cloudOpened,
    sunOpened
}
