/// <summary>
/// Names are the column headers of the adnetworkweights data.
/// </summary>
public enum AdNetwork {
	None,
	UnityAds,
	AdColony,
	ChartBoost,
	AppLovin
}
