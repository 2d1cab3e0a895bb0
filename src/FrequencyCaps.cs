using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Zenject;

/// <summary>
/// Enforces a FrequencyCap per placement against the player's ad history: at most capSize ads of
/// the placement within the last coolDown. Placements without a cap are always enabled.
/// </summary>
public class FrequencyCaps {
	[Inject] private BaseData baseData;
	[Inject] private TimeService timeService;

	private Dictionary<AdPlacement, FrequencyCap> caps = new Dictionary<AdPlacement, FrequencyCap> {
		{ AdPlacement.welcome, new FrequencyCap (TimeSpan.FromDays (1), 1) }
	};

	/// <summary>
	/// Checked at once and then every second, so a watched ad or an expired cool down shows within a
	/// second. Only changes are emitted.
	/// </summary>
	public IObservable<bool> placementEnabledByCapping (AdPlacement placement) {
		return Observable
			.Concat (
				Observable.Return (0L),
				Observable.Interval (TimeSpan.FromSeconds (1)))
			.Select (_ => isEnabled (placement))
			.DistinctUntilChanged ();
	}

	private bool isEnabled (AdPlacement placement) {
		FrequencyCap cap;
		if (!caps.TryGetValue (placement, out cap)) {
			return true;
		}
		long since = timeService.NowTicks () - cap.coolDown.Ticks;
		return baseData.AdsWatched.Count (h => h.placement == placement && h.time > since) < cap.capSize;
	}
}
