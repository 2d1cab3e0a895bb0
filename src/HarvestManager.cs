using System;
using Big;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// The tractor and the harvest. A working tractor starts the harvest event, where the player
/// sees the seeds this season gives and harvests (GameManager.DoPrestige) or backs out. Each
/// harvest breaks the tractor for FixSeconds; the tractor ad fixes it at once and starts the
/// event. After the harvest's reload the harvest end event shows the seeds owned.
/// </summary>
public class HarvestManager : MonoBehaviour
{
    [Inject] GameService game;
    [Inject] AdService ads;

    public float FixSeconds = 14400f;

    public GameObject TractorButton;
    public GameObject BrokenTractor;
    public Text FixTimerText;
    public GameObject HarvestEventPanel;
    public Text NextSeedsText;
    public GameObject HarvestEndEvent;
    public HarvestPostEventUIAnim PostEventUIAnim;

    public ReactiveProperty<bool> HarvestEventOnGoing = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Tractor ads that failed or were skipped, so the harvest event did not start.
    /// </summary>
    public Subject<AdService.V2PShowResult> HarvestAdFailed = new Subject<AdService.V2PShowResult>();

    void Start()
    {
        ads.AdsFailed
            .Where(failed => failed.placement == AdPlacement.tractor)
            .Subscribe(failed => {
                this.debug("Tractor ad not watched: " + failed.result);
                HarvestAdFailed.OnNext(failed.result);
            })
            .AddTo(this);

        // The fix timer runs down by a second a second while the game is open; time away is
        // taken off by GameService.AdvanceGame.
        Observable.Interval(TimeSpan.FromSeconds(1f))
            .Where(_ => game.Player.FixHarvestTimer.Value > 0)
            .Subscribe(_ => game.Player.FixHarvestTimer.Value = Mathf.Max(0, game.Player.FixHarvestTimer.Value - 1f))
            .AddTo(this);

        var broken = game.Player.FixHarvestTimer.Select(t => t > 0);
        broken.CombineLatest(HarvestEventOnGoing, (b, on) => !b && !on)
            .SubscribeToActive(TractorButton)
            .AddTo(this);
        broken.SubscribeToActive(BrokenTractor).AddTo(this);
        game.Player.FixHarvestTimer
            .Select(t => game.UI.formatSeconds(t))
            .SubscribeToText(FixTimerText)
            .AddTo(this);

        HarvestEventOnGoing.SubscribeToActive(HarvestEventPanel).AddTo(this);
        game.NextHeritageObs()
            .Select(seeds => BigString.ToString(seeds, 2))
            .SubscribeToText(NextSeedsText)
            .AddTo(this);
    }

    /// <summary>
    /// The tractor button: a working tractor starts the harvest event.
    /// </summary>
    public void TractorClicked()
    {
        if (game.Player.FixHarvestTimer.Value <= 0) {
            StartHarvestEvent();
        }
    }

    public void StartHarvestEvent()
    {
        if (game.Player.FixHarvestTimer.Value > 0 || HarvestEventOnGoing.Value) {
            return;
        }
        this.debug("Harvest event started");
        HarvestEventOnGoing.Value = true;
    }

    /// <summary>
    /// After the reload that a harvest makes: the tractor is broken by the harvest, and the end
    /// event shows the seeds now owned and the profit multiplier they give.
    /// </summary>
    public void ShowHarvestEndEventAfterLoad()
    {
        this.debug("Show harvest end event");
        game.Player.FixHarvestTimer.Value = FixSeconds;
        HarvestEndEvent.SetActive(true);
        var seeds = game.Player.PrestigePoints.Value;
        PostEventUIAnim.Show(seeds, game.PrestigeMultiplier(seeds));
    }
}
