/*
 * Counts every plot added to the unlocked plots, whatever its crop. Unlike the crop-specific
 * tracker there is no filter and no skip.
 */
using UniRx;
using UnityEngine;

public class PlayerGoalItemUnlocked : PlayerGoalItem
{
    public PlayerGoalItemUnlocked(
        PlayerGoalData data, PlayerGoalState state,
        GameService game,
        GameObject root
    )
    {
        Data = data;
        State = state;
        
        BindGoalLong();
        game.UnlockedPlots.ObserveAdd()
            .TakeUntil(StopTracking)
            .Subscribe(_ => ProgressCurrentAmount())
            .AddTo(root);
    }
}
