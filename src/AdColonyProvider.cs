/*
 * Wraps the AdColony SDK as an ad provider for one zone. Init configures it and polls video
 * availability every two seconds into adReady, and Show plays a video with the game paused and
 * emits one result.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;
#pragma warning disable 649

public class AdColonyProvider : AdProvider {

    [Inject(Id = "Root")] GameObject root;
    [Inject]              GameSettings settings;
    
    ReactiveProperty<bool> adReady = new ReactiveProperty<bool>(false);
    
    public ReactiveProperty<bool> AdsReady() { return adReady; }
    public AdNetwork GetId() { return AdNetwork.AdColony; }

    public void Init() {

        AdColony.Configure(settings.AdColonyAppVersion, settings.AdColonyAppId, new string[] {settings.AdColonyZoneId});
        
        // DistinctUntilChanged pushes only changes (true, true, false gives two updates), and
        // AddTo stops the polling when root is destroyed.
        Observable.Interval(TimeSpan.FromSeconds(2))
            .Select(_ => AdColony.IsVideoAvailable(settings.AdColonyZoneId))
            .DistinctUntilChanged()
            .Subscribe(ready => adReady.Value = ready)
            .AddTo(root);
    }

    public void TryToCache() { }
    
    public IObservable<AdService.V2PShowResult> Show() {
        
        // Availability is checked when Show is called, but the video starts only when the
        // observable is subscribed, once per subscriber.
        if (AdColony.IsVideoAvailable(settings.AdColonyZoneId)) {
            
            return Observable.Create<AdService.V2PShowResult>(
                subscriber => {
                    
                    // Assigning replaces any earlier handler, so only the latest subscription gets
                    // the result.
                    AdColony.OnVideoFinished = (didFinish) => {
                        Time.timeScale          = 1;
                        AudioListener.pause     = false;
                        var showResult = didFinish ? AdService.V2PShowResult.Finished : AdService.V2PShowResult.Failed;
                        subscriber.OnNext(showResult);
                        subscriber.OnCompleted();
                    };

                    Time.timeScale      = 0;
                    AudioListener.pause = true;
                    AdColony.ShowVideoAd(settings.AdColonyZoneId);
                    return new BooleanDisposable();
                }
            );
        }
        else {
            return Observable.Return(AdService.V2PShowResult.Failed);
        }
    }

}
