/// <summary>
/// Saved by name in PlayerData.OffersShown.
/// </summary>
public enum OfferPlacement {
	afterFirstSun,
	afterPlotSevenHarvest,
	afterPlotNineHarvest
}
