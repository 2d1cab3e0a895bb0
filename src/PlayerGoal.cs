/*
 * Goal definitions: the base holds the goal type and target amount, and each subclass adds the
 * filters that one tracker reads. For example, UpgradeGoal.UpgradeCurrency picks which purchases
 * count, and ObjectClickGoal.ClickTarget picks which clicks count.
 */
using System;
using System.Collections.Generic;
using Big;

public class PlayerGoal
{
    public PlayerGoalType Type;
    public BigDouble Amount;

    /// <summary>
    /// A single shared instance of type none with amount 0. It is public and not readonly, so every
    /// user sees the same object.
    /// </summary>
    public static PlayerGoal NOT_IMPLEMENTED = new PlayerGoal() {
        Type = PlayerGoalType.none,
        Amount = 0
    };
}

public class CurrencyGoal : PlayerGoal
{
    public CurrencyActionType Action;
    public CurrencyType Currency;
    public IncomeType Source;
}

public class UpgradeGoal : PlayerGoal
{
    public CurrencyType UpgradeCurrency;
    public int MinTarget;
    public int MaxTarget;
}

public class ObjectClickGoal : PlayerGoal
{
    public ClickTarget ClickTarget;
    public int MinTarget;
    public int MaxTarget;
}

public class WatchAdGoal : PlayerGoal
{
    public List<AdPlacement> Placements;
}

public class GiftGoal : PlayerGoal
{
    public GiftAction Action;
}

public class PlantGoal : PlayerGoal
{
    public int MinTarget;
    public int MaxTarget;
}
