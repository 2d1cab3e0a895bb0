using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Counts the player's sessions. A start of the app, or a return to the app after NewSessionAfterSeconds
/// away, begins a session: the time of the one before is added to the time played, the days
/// since install are counted, and the per-session counters start again. appComesForeground
/// tells of every start and return.
/// </summary>
public class SessionService : IInitializable
{
    public const float NewSessionAfterSeconds = 300f;

    [Inject] PlayerData player;
    [Inject] TimeService timeService;
    [Inject(Id = "Root")] GameObject root;
    [Inject] MainArguments arguments;

    Subject<Unit> m_foreground = new Subject<Unit>();
    long m_pausedAt;

    public IObservable<Unit> appComesForeground { get { return m_foreground; } }

    public void Initialize()
    {
        Observable.EveryApplicationPause()
            .Subscribe(paused => {
                if (paused) {
                    m_pausedAt = timeService.NowTicks();
                } else {
                    if (new TimeSpan(timeService.NowTicks() - m_pausedAt).TotalSeconds >= NewSessionAfterSeconds) {
                        startSession();
                    }
                    m_foreground.OnNext(Unit.Default);
                }
            })
            .AddTo(root);

        // A scene entered through a transition (a harvest, a reload) goes on with the session.
        if (arguments.Transition == null) {
            startSession();
        }
        m_foreground.OnNext(Unit.Default);
    }

    /// <summary>
    /// The session before ends at its last save.
    /// </summary>
    void startSession()
    {
        long now = timeService.NowTicks();
        if (player.InstallTime == 0) {
            player.InstallTime = now;
        }
        long previous = player.LastSaved - player.LastSessionStart.Value;
        if (player.SessionNumber.Value > 0 && previous > 0) {
            player.SumOfPreviousSessionTimes.Value += previous;
            player.MinutesInGame += (long)new TimeSpan(previous).TotalMinutes;
            long sinceHarvest = player.LastSaved - Math.Max(player.LastSessionStart.Value, player.LastHarvestTime);
            if (sinceHarvest > 0) {
                player.MinutesSinceHarvest += (long)new TimeSpan(sinceHarvest).TotalMinutes;
            }
        }
        player.LastSessionStart.Value = now;
        player.DaysRetained.Value = (int)new TimeSpan(now - player.InstallTime).TotalDays;
        player.AdsInSession = 0;
        player.TapsInSession = 0;
        player.SessionEarnings = 0L;
        player.SessionNumber.Value = Math.Max(0, player.SessionNumber.Value) + 1;
        this.debug("Session " + player.SessionNumber.Value + ", day " + player.DaysRetained.Value);
    }
}
