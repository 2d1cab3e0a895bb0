using System;
using System.Collections.Generic;
using System.Linq;

public static class NetworkWeights {

	/// <summary>
	/// One row a level, in order; the header names the network of each weight column after the
	/// first (the level). A header that is not an AdNetwork name throws.
	/// </summary>
	public static List<WeightedObject<AdNetwork>>[] parseLevels () {
		var rows = TSVParser.parser.parseResource ("adnetworkweights").ToList ();
		var networks = rows [0].Skip (1)
			.Select (n => (AdNetwork)Enum.Parse (typeof(AdNetwork), n.Trim ()))
			.ToArray ();
		return rows.Skip (1)
			.Select (parts => networks
				.Select ((network, i) => new WeightedObject<AdNetwork> {
					value = network,
					weight = TSVExtracting.asFloat (parts, i + 1, TSVExtracting.toError<float> (parts))
				}).ToList ())
			.ToArray ();
	}
}
