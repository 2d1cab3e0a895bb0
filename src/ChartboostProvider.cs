/*
 * Wraps the Chartboost interstitial at the default location as an ad provider. With auto-caching
 * off, an ad loads only after TryToCache. adsReady follows both the cache callback and a
 * two-second poll. Show pauses time and audio, shows the interstitial and emits Finished once it
 * is closed.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;
using ChartboostSDK;
#pragma warning disable 649

public class ChartboostProvider : AdProvider {

    [Inject(Id = "Root")] GameObject root;
    
    ReactiveProperty<bool> adsReady = new ReactiveProperty<bool>(false);

    public ReactiveProperty<bool> AdsReady() { return adsReady; }
    public AdNetwork GetId() { return AdNetwork.ChartBoost; }
    
    public void Init() {
        
        Chartboost.setAutoCacheAds(false);
        // Sets ready as soon as caching completes, without waiting for the next poll tick.
        Chartboost.didCacheInterstitial += (location) => {
            adsReady.Value = true;
        };

        Observable.Interval(TimeSpan.FromSeconds(2))
            .Select(_ => Chartboost.hasInterstitial(CBLocation.Default))
            .DistinctUntilChanged()
            .Subscribe(rdy => adsReady.Value = rdy)
            .AddTo(root);
    }

    public void TryToCache() {
        Chartboost.cacheInterstitial(CBLocation.Default);
    }
    
    public IObservable<AdService.V2PShowResult> Show() {

        if (Chartboost.hasInterstitial(CBLocation.Default)) {

            return Observable.Create<AdService.V2PShowResult>(
                subscriber => {

                    // Declared as null first so the lambda can refer to itself and unsubscribe
                    // after the first close.
                    Action<CBLocation> listener = null;
                    listener = (location) => {

                        Time.timeScale      = 1;
                        AudioListener.pause = false;
                        // Every close counts as Finished, since no failure is reported once the
                        // interstitial is shown.
                        var showResult = AdService.V2PShowResult.Finished;
                        subscriber.OnNext(showResult);
                        subscriber.OnCompleted();

                        if (listener != null)
                            Chartboost.didCloseInterstitial -= listener;
                    };
                    Chartboost.didCloseInterstitial += listener;

                    Time.timeScale      = 0;
                    AudioListener.pause = true;

                    // Cleared before showing; it becomes true again only through the poll or a
                    // later cache callback.
                    adsReady.Value = false;
                    Chartboost.showInterstitial(CBLocation.Default);
                    return new BooleanDisposable();
                }
            );
        }
        else {
            return Observable.Return(AdService.V2PShowResult.Failed);
        }
    }

}
