/*
 * Counts one unit of progress for each HarvestsDone change after the first emitted value, until
 * tracking stops or root is destroyed.
 */
using UniRx;
using UnityEngine;

public class PlayerGoalItemPrestige : PlayerGoalItem
{
    public PlayerGoalItemPrestige(
        PlayerGoalData data, PlayerGoalState state,
        PlayerData player,
        GameObject root
    )
    {
        Data = data;
        State = state;
        
        BindGoalLong();
        player.HarvestsDone
            .TakeUntil(StopTracking)
            .Skip(1)
            .Subscribe(_ => ProgressCurrentAmount())
            .AddTo(root);
    }
}
