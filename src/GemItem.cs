using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One entry of the gem shop, bought with gems (GemShopManager).
/// </summary>
public class GemItem
{
    public string ProductID;
    public string Title;
    public string RewardText;
    public int Price;
    public GemShopManager.ObType worldObject;
    public IAPReward Reward;
    public bool Dangerous;
    public string ThankYou;

    /// <summary>
    /// Columns: product id, title key, reward text key, price in gems, farm object turned golden
    /// (an ObType name), reward ("&lt;type&gt;X&lt;amount&gt;"), whether the purchase asks for
    /// confirmation first (1 or 0), thank-you text key.
    /// </summary>
    public static Dictionary<string, GemItem> parse()
    {
        return TSVParser.parser.parseResource("gemitems").Skip(1)
            .Select(parts => new GemItem
            {
                ProductID = parts[0],
                Title = parts[1],
                RewardText = parts[2],
                Price = TSVExtracting.asInt(parts, 3, TSVExtracting.toError<int>(parts)),
                worldObject = TSVExtracting.asCustom(parts, 4, s => (GemShopManager.ObType)System.Enum.Parse(typeof(GemShopManager.ObType), s), TSVExtracting.toError<GemShopManager.ObType>(parts)),
                Reward = IAPReward.parseIAPReward(parts[5]),
                Dangerous = TSVExtracting.asInt(parts, 6, TSVExtracting.toError<int>(parts)) == 1,
                ThankYou = parts[7]
            })
            .ToDictionary(item => item.ProductID);
    }
}
