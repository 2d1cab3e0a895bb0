/// <summary>
/// A crop that can grow on the farm: its name, its 1-based position on the 3×3 farm, whether it is
/// the position's default crop, and its economy.
/// </summary>
public class PlotData
{
	public string Name;
	public int FarmPosition;
	public bool IsDefault;
	public PlotEconomyData Economy;

	public string NameKey()
	{
		return "Plot." + Name + ".name";
	}
}
