/// <summary>
/// Labels for income sources; implicit values count from zero, so inserting a member shifts later
/// ones.
/// </summary>
public enum IncomeType
{
    Any,
    None,
    Debug,
    Gachabox,
    Gift,
    Iap,
    Upgrade,
    GemShopPurchase,
    Tutorial,
    Gameplay,
    Ad,
    Plot,
    Prestige,
    Sun,
    DuplicatePiece,
    LevelUp,
    Goal,
    DailyLogin
}
