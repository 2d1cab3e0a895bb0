using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Ends the loading fade once the scene has started, and decides which popup greets the player
/// at a start or a return to the app: the cloud conflict when a sync asks, pay day when its timer
/// ran out while away, else welcome back after WelcomeBackAfterSeconds away from a farm with an
/// unlocked plot, else the daily gifting prompt when due.
/// </summary>
public class SessionStartService : IInitializable
{
    public const float WelcomeBackAfterSeconds = 60f;

    [Inject] GameService game;
    [Inject] MainArguments arguments;
    [Inject] SessionService session;
    [Inject] GiftingService gifting;
    [Inject] TimeService timeService;
    [Inject(Id = "Root")] GameObject root;

    public ReactiveProperty<bool> ShowWelcomeBack = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> ShowPayday = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> ShowCloudSyncConflict = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> ShowDailySendGift = new ReactiveProperty<bool>(false);

    public void Initialize()
    {
        game.Player.CloudSyncConflict
            .Where(conflict => conflict)
            .Subscribe(_ => ShowCloudSyncConflict.Value = true)
            .AddTo(root);

        // What the player was away is read at the return itself; the popup waits a frame, until
        // the scene has started and the time away is applied.
        session.appComesForeground
            .Select(_ => game.Player.LastSaved > 0 ? (float)new TimeSpan(timeService.NowTicks() - game.Player.LastSaved).TotalSeconds : 0f)
            .Select(away => Tuple.Create(away, game.Player.PayDayTimer.Value))
            .SelectMany(awayAndPayDay => Observable.NextFrame().Select(_ => awayAndPayDay))
            .Subscribe(awayAndPayDay => greet(awayAndPayDay.Item1, awayAndPayDay.Item2))
            .AddTo(root);

        Observable.NextFrame()
            .Subscribe(_ => {
                arguments.MainLoaded();
                game.SceneStarted.Value = true;
            })
            .AddTo(root);
    }

    void greet(float secondsAway, float payDayTimerBefore)
    {
        if (ShowCloudSyncConflict.Value) {
            return;
        }
        if (payDayTimerBefore > 0 && payDayTimerBefore <= secondsAway) {
            ShowPayday.SetValueAndForceNotify(true);
        } else if (secondsAway >= WelcomeBackAfterSeconds && game.Player.FarmState.Values.Any(plot => !plot.Locked.Value)) {
            ShowWelcomeBack.SetValueAndForceNotify(true);
        } else if (gifting.DailyGiftingAvailable.Value) {
            ShowDailySendGift.SetValueAndForceNotify(true);
        }
    }
}
