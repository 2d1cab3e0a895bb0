/*
 * Counts one unit of progress for each player level change after the first emitted value, until
 * tracking stops or root is destroyed.
 */
using UniRx;
using UnityEngine;

public class PlayerGoalItemLevelUp : PlayerGoalItem
{
    public PlayerGoalItemLevelUp(
        PlayerGoalData data, PlayerGoalState state,
        PlayerXp playerXp,
        GameObject root
    )
    {
        Data = data;
        State = state;
        
        BindGoalLong();
        playerXp.PlayerLevel
            .TakeUntil(StopTracking)
            .Skip(1)
            .Subscribe(_ => ProgressCurrentAmount())
            .AddTo(root);
    }    
}
