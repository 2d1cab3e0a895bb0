using System;
using UniRx;
using UnityEngine;
using Zenject;
#pragma warning disable 649

/// <summary>
/// AppLovin reports through messages to a listener object; ApplovinBehaviour on that object turns
/// them into AppLovinEvents.
/// </summary>
public class AppLovinProvider : AdProvider {

    [Inject(Id = "Root")] GameObject root;

    ReactiveProperty<bool> adsReady = new ReactiveProperty<bool>(false);
    ApplovinBehaviour listener;

    public ReactiveProperty<bool> AdsReady() { return adsReady; }
    public AdNetwork GetId() { return AdNetwork.AppLovin; }

    public void Init() {

        // The listener lives under root, so it goes with the scene like the polling below.
        var listenerObject = new GameObject("AppLovinListener");
        listenerObject.transform.SetParent(root.transform, false);
        listener = listenerObject.AddComponent<ApplovinBehaviour>();

        AppLovin.SetUnityAdListener(listenerObject.name);
        AppLovin.InitializeSdk();

        listener.AppLovinEvents
            .Where(ev => ev == "LOADEDREWARDED" || ev == "LOADREWARDEDFAILED")
            .Subscribe(ev => adsReady.Value = ev == "LOADEDREWARDED")
            .AddTo(root);

        Observable.Interval(TimeSpan.FromSeconds(2))
            .Select(_ => AppLovin.IsIncentInterstitialReady())
            .DistinctUntilChanged()
            .Subscribe(ready => adsReady.Value = ready)
            .AddTo(root);
    }

    public void TryToCache() {
        AppLovin.LoadRewardedInterstitial();
    }

    public IObservable<AdService.V2PShowResult> Show() {

        if (AppLovin.IsIncentInterstitialReady()) {

            return Observable.Create<AdService.V2PShowResult>(
                subscriber => {

                    // The reward is approved before the ad hides; closing it early or a rejected
                    // reward counts as skipped. Skip(1) drops the event left from earlier.
                    bool rewarded = false;
                    var events = listener.AppLovinEvents
                        .Skip(1)
                        .Do(ev => {
                            if (ev == "REWARDAPPROVEDINFO") rewarded = true;
                        })
                        .Where(ev => ev == "HIDDENREWARDED")
                        .Take(1)
                        .Subscribe(_ => {
                            Time.timeScale      = 1;
                            AudioListener.pause = false;
                            subscriber.OnNext(rewarded ? AdService.V2PShowResult.Finished : AdService.V2PShowResult.Skipped);
                            subscriber.OnCompleted();
                        });

                    Time.timeScale      = 0;
                    AudioListener.pause = true;
                    adsReady.Value      = false;
                    AppLovin.ShowRewardedInterstitial();
                    return events;
                }
            );
        }
        else {
            return Observable.Return(AdService.V2PShowResult.Failed);
        }
    }
}
