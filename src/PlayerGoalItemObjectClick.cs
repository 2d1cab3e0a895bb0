/*
 * Tracks clicks on the goal's target. For Sounds and Music, each change of the sound or music
 * setting after the first value counts as one click. For any other target, a click counts when the
 * clicked object's name contains the target's enum name, with the first click emission skipped.
 */
using UniRx;
using UnityEngine;

public class PlayerGoalItemObjectClick : PlayerGoalItem
{
    public PlayerGoalItemObjectClick(
        PlayerGoalData data, PlayerGoalState state,
        GameService game,
        GameObject root
    )
    {
        Data = data;
        State = state;
        
        BindGoalLong();

        var goal = (ObjectClickGoal)Data.Goal;
        // Settings toggles are not sent through ObjectClicks, so they are read from the player's
        // settings properties.
        if (goal.ClickTarget == ClickTarget.Sounds)
        {
            game.Player.SoundsOn
                .Skip(1)
                .TakeUntil(StopTracking)
                .Subscribe(_ => ProgressCurrentAmount())
                .AddTo(root);
        }
        else if (goal.ClickTarget == ClickTarget.Music)
        {
            game.Player.MusicOn
                .Skip(1)
                .TakeUntil(StopTracking)
                .Subscribe(_ => ProgressCurrentAmount())
                .AddTo(root);
        }
        else
        {
            // Contains is case-sensitive, so the object name must include the enum name with
            // matching case.
            game.UI.ObjectClicks
                .TakeUntil(StopTracking)
                .Skip(1)
                .Where(objName => objName.Contains(goal.ClickTarget.ToString()))
                .Subscribe(_ => ProgressCurrentAmount())
                .AddTo(root);
        }
    }
}
