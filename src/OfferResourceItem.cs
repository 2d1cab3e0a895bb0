/*
 * Shows a description line for an offer reward. For coin or seed multiplier rewards, it replaces
 * that line with a live amount that updates as the player's money or prestige points change, and
 * the bindings are disposed with this component.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class OfferResourceItem : MonoBehaviour
{
    [Inject]
    GameService game;

    public Text DescText;

    public void SetResourceText(string desc, IAPReward reward = null)
    {
        DescText.text = desc;
        if (reward != null)
        {
            if (reward.RewardType == IAPRewardType.multiplyCoins)
            {
                bindCoinsToText(reward.RewardAmount);
            }
            else if (reward.RewardType == IAPRewardType.multiplySeeds)
            {
                bindSeedsToText(reward.RewardAmount);
            }

        }

    }

    /// <summary>
    /// The reward is current money times (multiplier - 1) plus the configured minimum; for example,
    /// 100 money, multiplier 2 and minimum 50 give 150, shown with two decimals.
    /// </summary>
    private void bindCoinsToText(float multiplier)
    {
        game.Player.Money
            .Select(m => (m * (multiplier - 1) + game.settings.OfferMinCoins))
            .Select(reward => Big.BigString.ToString(reward, 2))
            .SubscribeToText(DescText)
            .AddTo(this);
    }

    /// <summary>
    /// Same formula over prestige points, with the seed minimum.
    /// </summary>
    private void bindSeedsToText(float multiplier)
    {
        game.Player.PrestigePoints
            .Select(p => (p * (multiplier - 1) + game.settings.OfferMinSeeds))
            .Select(reward => Big.BigString.ToString(reward, 2))
            .SubscribeToText(DescText)
            .AddTo(this);
    }

}
