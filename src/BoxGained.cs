using System.Collections.Generic;

/// <summary>
/// Boxes the player got; GainDetail tells from where (a plot, an ad placement, a product).
/// </summary>
public class BoxGained
{
    public int Amount;
    public GachaBoxManager.eBoxType BoxType;
    public GachaBoxManager.eGainType GainType;
    public string GainDetail;

    public BoxGained(int amount, GachaBoxManager.eBoxType boxType, GachaBoxManager.eGainType gainType, string gainDetail)
    {
        Amount = amount;
        BoxType = boxType;
        GainType = gainType;
        GainDetail = gainDetail;
    }

    public Dictionary<string, string> asDictionary()
    {
        return new Dictionary<string, string>() {
            {"Amount", Amount.ToString()},
            {"BoxType", BoxType.ToString()},
            {"GainType", GainType.ToString()},
            {"GainDetail", GainDetail},
        };
    }
}
