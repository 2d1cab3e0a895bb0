using System;
using UniRx;

/// <summary>
/// One ad network. AdService picks among the providers by their network weights.
/// </summary>
public interface AdProvider {
	ReactiveProperty<bool> AdsReady ();
	AdNetwork GetId ();
	void Init ();
	void TryToCache ();
	IObservable<AdService.V2PShowResult> Show ();
}
