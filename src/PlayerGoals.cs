/*
 * Builds the fixed goal list, exposes the goal the saved step points at, and moves the step on
 * when that goal's condition first holds. met picks, for each goal type, the observable of player,
 * plot or game state that tells whether the goal is done. Only the current step's condition is
 * watched: when the step changes, the old watch is replaced by the new goal's.
 */
using System;
using System.Collections.Generic;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The tutorial: goals given one at a time, in the order of their texts. PlayerData.PlayerGoalStep
/// is the index of the goal on; each met goal counts in PlayerGoalsCompleted and moves the step on.
/// After the last goal CurrentGoal is null.
/// </summary>
public class PlayerGoals : IInitializable
{
    [Inject] GameService game;
    [Inject] PlayerData player;
    [Inject] LocalizationService loc;
    [Inject(Id = "Root")] GameObject root;

    public List<TutorialPlayerGoalItem> Goals { get; private set; }

    public ReadOnlyReactiveProperty<TutorialPlayerGoalItem> CurrentGoal { get; private set; }

    public void Initialize()
    {
        Goals = new List<TutorialPlayerGoalItem> {
            new TutorialPlayerGoalItem(loc, GoalType.unlock, null, "Carrots"),
            new TutorialPlayerGoalItem(loc, GoalType.unlock, null, "Cows"),
            new TutorialPlayerGoalItem(loc, GoalType.collectCoins, new BigDouble(1000)),
            new TutorialPlayerGoalItem(loc, GoalType.collectCoins2, new BigDouble(100000)),
            new TutorialPlayerGoalItem(loc, GoalType.plantCarrots, new BigDouble(25), "Carrots"),
            new TutorialPlayerGoalItem(loc, GoalType.automateCarrots, null, "Carrots"),
            new TutorialPlayerGoalItem(loc, GoalType.harvest),
            new TutorialPlayerGoalItem(loc, GoalType.cloudOpened),
            new TutorialPlayerGoalItem(loc, GoalType.sunOpened)
        };

        // A negative saved step restarts the tutorial at the first goal. A step past the end is
        // kept, so a finished tutorial stays finished.
        if (player.PlayerGoalStep.Value < 0) {
            player.PlayerGoalStep.Value = 0;
        }

        // An out-of-range step gives null; with nine goals, step 9 means the tutorial is over.
        CurrentGoal = player.PlayerGoalStep
            .Select(step => step >= 0 && step < Goals.Count ? Goals[step] : null)
            .ToReadOnlyReactiveProperty();

        // Take(1) stops each goal after its first true value. Switch drops the previous goal's
        // watch. The step check after DelayFrame ignores a completion whose step has already moved
        // on.
        player.PlayerGoalStep
            .Where(step => step >= 0 && step < Goals.Count)
            .Select(step => met(Goals[step]).Where(done => done).Take(1).Select(_ => step))
            .Switch()
            // The step moves on a frame later, outside the goal's own notification; the next goal
            // may be met already.
            .DelayFrame(1)
            .Where(step => step == player.PlayerGoalStep.Value)
            .Subscribe(step => {
                this.debug("Tutorial goal " + step + " (" + Goals[step].type + ") met");
                player.PlayerGoalsCompleted.Value++;
                // Setting the next step feeds back into this same chain, which starts watching the
                // next goal.
                player.PlayerGoalStep.Value = step + 1;
            })
            .AddTo(root);
    }

    /// <summary>
    /// The observable is true while the goal is met. A type with no case is met at once.
    /// </summary>
    IObservable<bool> met(TutorialPlayerGoalItem goal)
    {
        switch (goal.type) {
        case GoalType.unlock:
            return plot(goal).Locked.Select(locked => !locked);
        case GoalType.collectCoins:
        case GoalType.collectCoins2:
            // Both coin goals compare the money held now, not money earned, so a player already
            // holding the amount meets the goal straight away.
            return player.Money.Select(money => money >= goal.requirement);
        case GoalType.plantCarrots:
            return plot(goal).ProductionAmount.Select(amount => amount >= goal.requirement);
        case GoalType.automateCarrots:
            return plot(goal).Farmer;
        case GoalType.harvest:
            return player.HarvestsDone.Select(harvests => harvests > 0);
        case GoalType.cloudOpened:
            return game.RainEventOn;
        case GoalType.sunOpened:
            return game.SunEventOn;
        default:
            return Observable.Return(true);
        }
    }

    PlotState plot(TutorialPlayerGoalItem goal)
    {
        // A plot missing from FarmState gets a new entry here, so its Locked, ProductionAmount or
        // Farmer state can be watched before the plot exists in the save.
        if (!player.FarmState.ContainsKey(goal.plotName)) {
            player.FarmState[goal.plotName] = new PlotState(string.Empty, 1f);
        }
        return player.FarmState[goal.plotName];
    }
}
