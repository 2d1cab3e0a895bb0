/*
 * Chooses which injected ad provider to preload and show, using weight levels that step forward
 * after each shown ad and reset to the first level on each new session. Init builds the levels
 * first, because every later binding reads them, then derives the current provider queue and a
 * combined ready flag, and binds preloading last because it needs both. TryToShow takes the first
 * ready provider in the queue and records the start; ShowAd feeds its result into AdResults, which
 * is split into watched and failed streams.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Purchasing;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class AdService
{
	[Inject] private SaveLoad saveLoad;
	[Inject(Id = "Root")] private GameObject root;
	[Inject] private List<AdProvider> providers;
	[Inject] private BaseData baseData;

	public ReactiveProperty<bool> AdReady;
	/// <summary>
	/// Built from a source that never emits, so subscribers get nothing until TryToShow assigns a
	/// started ad.
	/// </summary>
	public ReactiveProperty<AdWatched> AdStarted = Observable.Never<AdWatched>().ToReactiveProperty();
	public ReactiveProperty<AdWatched> AdResults = Observable.Never<AdWatched>().ToReactiveProperty();
	ReadOnlyReactiveProperty<List<AdProvider>> CurrentProviders;
	/// <summary>
	/// Array of levels, each a list of weighted providers; currentIndex picks the level in use.
	/// </summary>
	WeightState<AdProvider> networkWeights;
	public IObservable<AdWatched> AdsWatched;
	public IObservable<AdWatched> AdsFailed;

	public enum V2PShowResult {
		Failed,
		Skipped,
		Finished
	}

	[Inject]
	void Init ()
	{
		Debuggable.debug (this, "Initialising AdService");
		bindNetworkWeights ();
		bindSessionStartRestartsNetworkWeights ();
		initializeEnabledProviders ();
		bindCurrentProviders ();
		bindAdReady ();
		bindPreloading ();

		AdsWatched = AdResults.Where (r => r.result == V2PShowResult.Finished);
		AdsFailed = AdResults.Where (r => r.result == V2PShowResult.Failed || r.result == V2PShowResult.Skipped);

		AdStarted.Subscribe (s => {
			// Every started ad saves baseData under the "ads" key.
			saveLoad.Save (baseData, "ads");
		});
	}

	/// <summary>
	/// Only providers with a positive weight in at least one level are initialised.
	/// </summary>
	private void initializeEnabledProviders() {
		var enabledIds = networkWeights.weights
			.SelectMany(l => l.Where(w => w.weight > 0))
			.Select(l => l.value.GetId()).Distinct();
		providers
			.Where(p => enabledIds.Contains(p.GetId()))
			.ToList ()
			.ForEach(p => p.Init ());
	}

	private void bindSessionStartRestartsNetworkWeights() {
		baseData.SessionNumber
			.Subscribe (_ => networkWeights.currentIndex.Value = 0)
			.AddTo (root);
	}

	private void bindNetworkWeights() {
		// Two providers with the same id make ToDictionary throw.
		var providersDict = providers.ToDictionary(p => p.GetId());
		var weights = NetworkWeights.parseLevels();
		// Level entries whose id matches no injected provider are dropped, so a level can end up
		// shorter or empty.
		var providerLevels = from cur in weights
				select from weighted in cur
						let provider = providersDict.ContainsKey(weighted.value) ? providersDict[weighted.value] : null
						select new WeightedObject<AdProvider> { weight = weighted.weight, value = provider };
		var providerWeights = (from cur in providerLevels
							   select (from weighted in cur
							   			where weighted.value != null
							   		select weighted).ToList()).ToArray();

		networkWeights = new WeightState<AdProvider> {
			weights = providerWeights
		};
	}

	private void bindCurrentProviders() {
		CurrentProviders = networkWeights.currentIndex
			.Select (_ => networkWeights.CurrentWeights().AllotQueue())
			.ToReadOnlyReactiveProperty ();
	}

	private void bindAdReady() {
		// True when any positively weighted provider in the current level is ready; on a level
		// change, Switch drops the old level's readiness streams, and each change arrives one
		// frame late.
		this.AdReady = networkWeights.currentIndex
			.Select (i => networkWeights.CurrentWeights()
				.Where(w => w.weight > 0)
				.Select(w => w.value))
			.Select (activeProviders => activeProviders
				.Select(p => p.AdsReady().AsObservable())
				.CombineLatest()
				.Select(readies => readies.Aggregate(false, (a, b) => a || b))
			)
			.Switch()
			.DistinctUntilChanged()
			.DelayFrame(1)
			.ToReactiveProperty ();
	}

	private void bindPreloading() {
		var preloadWaitingPeriod = 7.0f;
		var preloadNotAvailableWaitingPeriod = 60.0f;

		// While nothing is ready, the current queue is re-emitted every 60 seconds so preloading
		// is retried; the timer stops once AdReady turns true.
		var pausedPreloading = AdReady
			.Where(r => !r)
			.Select(_ => Observable.Interval (TimeSpan.FromSeconds(preloadNotAvailableWaitingPeriod)).Select(i => CurrentProviders.Value).TakeUntil(AdReady.Where(r => r)))
			.Switch();

		// Provider n in the queue, counting from 0, is preloaded after 7 × n seconds unless it or
		// an earlier provider becomes ready first: for queue A, B, C that is A at 0 s, B at 7 s, C
		// at 14 s. A new queue cancels the old schedule.
		var activatePreloading = CurrentProviders
			.Merge(pausedPreloading)
			.Select(providers => providers.ToObservable()
				.Select(p => Tuple.Create(p, providers.TakeWhile(pr => pr != p)))
				.SelectMany(pair => Observable.Return(pair).Delay (TimeSpan.FromSeconds(preloadWaitingPeriod * pair.Item2.Count())).TakeUntil(previousOrMeGotReady (pair.Item1, pair.Item2))))
			.Switch ();
		
		activatePreloading
			.Subscribe (pair => preload (pair.Item1))
			.AddTo (root);
	}

	IObservable<bool> previousOrMeGotReady(AdProvider provider, IEnumerable<AdProvider> previousProviders) {
		return Observable.Merge(
			previousProviders.Select(p => p.AdsReady().AsObservable()).ToObservable().Merge(),
			provider.AdsReady()
		).Where(r => r);
	}

	void preload(AdProvider provider) {
		if (provider.AdsReady().Value) {
			Debuggable.debug (this, "Got inventory from " + provider.GetId() + ", not going to preload " + provider.GetId());
		} else {
			Debuggable.debug (this, "Preloading for " + provider.GetId());
			provider.TryToCache ();			
		}
	}

	public IObservable<AdResult> TryToShow (AdPlacement placement)
	{
		// The first ready provider in queue order wins; if none is ready, a Failed result with
		// AdNetwork.None is returned and the level stays put.
		var provider = CurrentProviders.Value.FirstOrDefault (p => p.AdsReady ().Value);
		if (provider == null) {
			return Observable.Return(new AdResult() {
				network = AdNetwork.None,
				result = V2PShowResult.Failed
			});
		}
		// The level moves as soon as a provider is chosen, so skipped or failed ads advance it
		// too.
		networkWeights.AdWatched ();
		AdStarted.Value = new AdWatched { network = provider.GetId(), placement = placement };

		var result = provider.Show ();
		return result.Select (r => new AdResult { network = provider.GetId(), result = r });
	}

	public void ShowAd (AdPlacement placement)
	{
		// Results reach AdResults, and so AdsWatched or AdsFailed, 0.1 seconds late.
		TryToShow(placement)
			.Delay(TimeSpan.FromSeconds(0.1))
			.Subscribe (result => {
				AdResults.Value = new AdWatched { 
					network = result.network, 
					placement = placement,
					result = result.result 
				};
			}).AddTo(root);
	}
}

/// <summary>
/// Always ready, reports AdColony as its id and finishes every Show at once.
/// </summary>
public class EmptyAdProvider: AdProvider {
	ReactiveProperty<bool> adReady = new ReactiveProperty<bool> (true);
	public ReactiveProperty<bool> AdsReady ()
	{
		return adReady;
	}

	public AdNetwork GetId ()
	{
		return AdNetwork.AdColony;
	}

	public IObservable<AdService.V2PShowResult> Show ()
	{
		return Observable.Return (AdService.V2PShowResult.Finished);
	}

	public void Init() {}

	public void TryToCache() {}
}

public class WeightState<T> {
	public List<WeightedObject<T>>[] weights;
	public ReactiveProperty<int> currentIndex = new ReactiveProperty<int>(0);
	public void AdWatched() {
		// With three levels the index goes 0, 1, 2, 2: it stays on the last level, and the forced
		// notification re-emits even an unchanged index, so the queue is rebuilt after every ad.
		int step = currentIndex.Value >= (weights.Length - 1) ? 0 : 1;
		currentIndex.SetValueAndForceNotify (currentIndex.Value + step);
	}

	public List<WeightedObject<T>> CurrentWeights() {
		return weights [currentIndex.Value];
	}
}

public class AdWatched {
	public AdService.V2PShowResult result;
	public AdNetwork network;
	public AdPlacement placement;

	public Dictionary<string, string> asDictionary() {
		// Placement, network and result as strings keyed by name.
		return new Dictionary<string, string> (){
			{"Placement", placement.ToString()},
			{"Network", network.ToString()},
			{"Result", result.ToString()},
		};
	}
}
