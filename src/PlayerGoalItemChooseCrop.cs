/*
 * Counts one unit of progress each time a plot whose data name equals the state's CropName is
 * added to the unlocked plots. Counting stops when StopTracking fires or when root is destroyed.
 */
using UniRx;
using UnityEngine;

public class PlayerGoalItemChooseCrop : PlayerGoalItem
{
    public PlayerGoalItemChooseCrop(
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
            .Where(added => added.Value.Data.Name == State.CropName)
            .Subscribe(_ => ProgressCurrentAmount())
            .AddTo(root);
    }
}
