/// <summary>
/// The effect of an upgrade or a production milestone: its type and multiplier.
/// </summary>
public class Booster
{
	public BoosterType BoosterType;
	public float Multiplier;

	public Booster(BoosterType type, float multiplier)
	{
		BoosterType = type;
		Multiplier = multiplier;
	}
}
