/*
 * Tracks gifts: an Open goal counts opened gifts, and any other action counts sent gifts. The
 * first emission after subscribing is skipped, so only later events count.
 */
using UniRx;
using UnityEngine;

public class PlayerGoalItemGift : PlayerGoalItem
{
    public PlayerGoalItemGift(
        PlayerGoalData data, PlayerGoalState state,
        GiftingService gifting,
        GameObject root
    )
    {
        Data = data;
        State = state;

        BindGoalLong();

        // Throws InvalidCastException if the goal is not a GiftGoal.
        var goal = (GiftGoal)Data.Goal;
        if (goal.Action == GiftAction.Open)
        {
            gifting.GiftOpened
                .TakeUntil(StopTracking)
                .Skip(1)
                .Subscribe(_ => ProgressCurrentAmount())
                .AddTo(root);
        }
        else
        {
            gifting.GiftSent
                .TakeUntil(StopTracking)
                .Skip(1)
                .Subscribe(_ => ProgressCurrentAmount())
                .AddTo(root);
        }
    }
}
