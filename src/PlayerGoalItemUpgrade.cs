/*
 * Counts upgrades paid in the goal's currency. Coin and Seed goals count each item added to the
 * matching upgrade list. A Gem goal merges gem shop rewards with gacha spends marked as unique
 * pieces: each event is mapped to true or false and only true counts. Each merged stream stops on
 * its own at StopTracking. Any other currency sets up no subscription, so that goal never
 * progresses.
 */
using UniRx;
using UnityEngine;

public class PlayerGoalItemUpgrade : PlayerGoalItem
{
    public PlayerGoalItemUpgrade(
        PlayerGoalData data, PlayerGoalState state,
        GameService game, RewardService rewards,
        GameObject root
    )
    {
        Data = data;
        State = state;
        
        BindGoalLong();

        var goal = (UpgradeGoal)Data.Goal;
        // Throws InvalidCastException earlier if the goal is not an UpgradeGoal.
        if (goal.UpgradeCurrency == CurrencyType.Coin)
        {
            game.Player.CashUpgradeItems.ObserveAdd()
                .TakeUntil(StopTracking)
                .Subscribe(_ => ProgressCurrentAmount())
                .AddTo(root);
        }
        else if (goal.UpgradeCurrency == CurrencyType.Seed)
        {
            game.Player.SeedUpgradeItems.ObserveAdd()
                .TakeUntil(StopTracking)
                .Subscribe(_ => ProgressCurrentAmount())
                .AddTo(root);
        }
        else if (goal.UpgradeCurrency == CurrencyType.Gem)
        {
            // Each gem shop reward and each unique piece from a gacha counts once.
            rewards.RewardGiven
                .TakeUntil(StopTracking)
                .Select(rg => rg.Source == IncomeType.GemShopPurchase)
                .Merge(game.Spend.TakeUntil(StopTracking).Select(spend =>
                        spend.c == CurrencyType.Gacha && 
                        spend.spendType == "OpenGacha" &&
                        spend.spendDetail == "UniquePiece")
                )
                .Where(gemUpg => gemUpg)
                .Subscribe(_ => ProgressCurrentAmount())
                .AddTo(root);
        }
    }
}
