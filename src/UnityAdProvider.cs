/*
 * Reports whether a Unity Ads rewarded video can be shown, and shows it as an observable. Init
 * starts the SDK with the injected settings' app id and feeds readiness changes into adsReady, so
 * it must run after injection. Show checks readiness when called, but the ad plays only once the
 * returned observable is subscribed. Game time and audio stay paused until the SDK's callback,
 * which emits one result and completes.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using Zenject;
#pragma warning disable 649

public class UnityAdProvider : AdProvider {

    private const string RewardedPlacement = "rewardedVideo";

    [Inject(Id = "Root")] GameObject root;
    [Inject]              GameSettings settings;

    ReactiveProperty<bool> adsReady = new ReactiveProperty<bool>(false);

    public ReactiveProperty<bool> AdsReady() { return adsReady; }
    public AdNetwork GetId() { return AdNetwork.UnityAds; }

    public void Init() {

        Advertisement.Initialize(settings.UnityAdsAppId);

        // Unity Ads caches by itself; readiness is polled every two seconds like the other
        // networks, and polling stops when root is destroyed.
        Observable.Interval(TimeSpan.FromSeconds(2))
            .Select(_ => Advertisement.IsReady(RewardedPlacement))
            .DistinctUntilChanged()
            .Subscribe(ready => adsReady.Value = ready)
            .AddTo(root);
    }

    public void TryToCache() { }

    public IObservable<AdService.V2PShowResult> Show() {

        if (Advertisement.IsReady(RewardedPlacement)) {

            return Observable.Create<AdService.V2PShowResult>(
                subscriber => {

                    Time.timeScale      = 0;
                    AudioListener.pause = true;
                    // Cleared at once, so listeners see no ad offered until the polling next emits
                    // a change.
                    adsReady.Value      = false;

                    Advertisement.Show(RewardedPlacement, new ShowOptions {
                        resultCallback = result => {
                            // Time and audio are restored before emitting, so subscribers run with
                            // the game unpaused.
                            Time.timeScale      = 1;
                            AudioListener.pause = false;
                            subscriber.OnNext(toShowResult(result));
                            subscriber.OnCompleted();
                        }
                    });
                    // Disposing does not stop the ad; the callback still restores time and audio.
                    return new BooleanDisposable();
                }
            );
        }
        else {
            return Observable.Return(AdService.V2PShowResult.Failed);
        }
    }

    /// <summary>
    /// Finished and Skipped map to the same names; Failed or any other value gives Failed.
    /// </summary>
    static AdService.V2PShowResult toShowResult(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                return AdService.V2PShowResult.Finished;
            case ShowResult.Skipped:
                return AdService.V2PShowResult.Skipped;
            default:
                return AdService.V2PShowResult.Failed;
        }
    }
}
