using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public static class WeightedListExt {

	/// <summary>
	/// Draws the values one by one without putting them back, each with a chance in proportion to
	/// its weight, so heavier values tend to come first. Weights of zero or less are left out.
	/// </summary>
	public static List<T> AllotQueue<T> (this List<WeightedObject<T>> weights) {
		var left = weights.Where (w => w.weight > 0).ToList ();
		var queue = new List<T> ();
		while (left.Count > 0) {
			double pick = Random.value * left.Sum (w => w.weight);
			var chosen = left.Last ();
			foreach (var w in left) {
				if (pick < w.weight) {
					chosen = w;
					break;
				}
				pick -= w.weight;
			}
			left.Remove (chosen);
			queue.Add (chosen.value);
		}
		return queue;
	}
}
