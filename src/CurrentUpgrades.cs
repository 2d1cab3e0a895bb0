/*
 * Turns a shared collection of upgrade items into three live totals: a profit multiplier, a
 * cut-time multiplier and a seed bonus percentage. Each total is a ReactiveProperty fed by
 * ObserveCountChanged(true). That emits once when subscribed and again on every add or remove, and
 * each emission rescans the whole collection. A change inside an item that leaves the count the
 * same does not trigger a rescan. CurrentCashUpgrades and CurrentSeedUpgrades run the same code
 * and differ only in the collection they are given.
 */
using System.Linq;
using UniRx;

public class CurrentCashUpgrades
{
    public ReactiveCollection<UpgradeItem> items;

    public ReactiveProperty<float> currentProfitMultiplier;
    public ReactiveProperty<float> currentCutTimeMultiplier;
    public ReactiveProperty<float> currentSeedBonusPercentage;


    public CurrentCashUpgrades(ReactiveCollection<UpgradeItem> items)
    {
        this.items = items;

        this.currentProfitMultiplier = multiplierByType(BoosterType.profit);
        this.currentCutTimeMultiplier = multiplierByType(BoosterType.cutTime);
        this.currentSeedBonusPercentage = additivePercentageByType(BoosterType.seedBoost);

    }

    /// <summary>
    /// Multiplies the Multiplier of every global item of the given type, starting from 1, and
    /// ignores other types and non-global items. Example: global multipliers 2 and 1.5 give 3, and
    /// no matching items give 1.
    /// </summary>
    private ReactiveProperty<float> multiplierByType(BoosterType type)
    {
        return items.ObserveCountChanged(true).Select((int l) =>
            items.Where((UpgradeItem item) => item.booster.BoosterType == type && item.isGlobal())
            .Select((UpgradeItem item) => item.booster.Multiplier)
            .Aggregate(1f, (float a, float b) => a * b)
        ).ToReactiveProperty<float>();
    }

    /// <summary>
    /// Sums how far each item's Multiplier lies above 1, then scales the sum by 100; unlike the
    /// multipliers, items count whether or not they are global. Example: 1.1 and 1.25 give 0.35,
    /// shown as 35, and no items give 0.
    /// </summary>
    private ReactiveProperty<float> additivePercentageByType(BoosterType type)
    {
        return items.ObserveCountChanged(true).Select((int l) =>
            items.Where((UpgradeItem item) => item.booster.BoosterType == type)
            .Select((UpgradeItem item) => item.booster.Multiplier - 1f)
            .Aggregate(0f, (float a, float b) => a + b)
        ).Select((float value) => value * 100).ToReactiveProperty<float>();
    }
}

public class CurrentSeedUpgrades
{
    public ReactiveCollection<UpgradeItem> items;

    public ReactiveProperty<float> currentProfitMultiplier;
    public ReactiveProperty<float> currentCutTimeMultiplier;
    public ReactiveProperty<float> currentSeedBonusPercentage;


    public CurrentSeedUpgrades(ReactiveCollection<UpgradeItem> items)
    {
        this.items = items;

        this.currentProfitMultiplier = multiplierByType(BoosterType.profit);
        this.currentCutTimeMultiplier = multiplierByType(BoosterType.cutTime);
        this.currentSeedBonusPercentage = additivePercentageByType(BoosterType.seedBoost);

    }

    private ReactiveProperty<float> multiplierByType(BoosterType type)
    {
        return items.ObserveCountChanged(true).Select((int l) =>
            items.Where((UpgradeItem item) => item.booster.BoosterType == type && item.isGlobal())
            .Select((UpgradeItem item) => item.booster.Multiplier)
            .Aggregate(1f, (float a, float b) => a * b)
        ).ToReactiveProperty<float>();
    }

    private ReactiveProperty<float> additivePercentageByType(BoosterType type)
    {
        return items.ObserveCountChanged(true).Select((int l) =>
            items.Where((UpgradeItem item) => item.booster.BoosterType == type)
            .Select((UpgradeItem item) => item.booster.Multiplier - 1f)
            .Aggregate(0f, (float a, float b) => a + b)
        ).Select((float value) => value * 100).ToReactiveProperty<float>();
    }
}
