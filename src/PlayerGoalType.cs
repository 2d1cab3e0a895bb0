/// <summary>
/// Goal kinds; none is zero, the enum's default value, and the rest count up from one.
/// </summary>
public enum PlayerGoalType
{
    none = 0,
    prestige,
    levelUp,
    currency,
    gachaPiece,
    gift,
    unlockPlot,
    chooseCrop,
    watchAd,
    plant,
    upgrade,
    objectClick,
    skip
}
