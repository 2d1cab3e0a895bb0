/*
 * Describes purchasable store products and their rewards. IAPItem pairs a product ID, a purchase
 * type and a main reward (plus optional extras) with store metadata that is filled in later.
 * asDictionary turns that metadata into display strings, and IAPReward builds rewards from text of
 * the form "<type>X<amount>".
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class IAPItem
{
    public IAPType IAPType;
    public IAPReward Reward;
    public List<IAPReward> ExtraRewards;
    public string ProductID;
    public string Name;
    /// <summary>
    /// Set by UnityIAPs.OnInitialized only for products that are available to purchase. Until then
    /// it is null, and asDictionary returns just an "Error" entry.
    /// </summary>
    public ProductMetadata StoreProduct;

    public IAPItem(string id, IAPType iapType, string name, IAPReward reward, List<IAPReward> extras = null)
    {
        this.ProductID = id;
        this.IAPType = iapType;
        this.Name = name;
        this.Reward = reward;
        this.ExtraRewards = extras;
    }

    public Dictionary<string, string> asDictionary()
    {
        Dictionary<string, string> retVal = new Dictionary<string, string>();
        try
        {
            // Store titles carry the app name in parentheses; cut it off
            int titleLength = StoreProduct.localizedTitle.IndexOf("(") - 1;
            // For "Gem Pack (My Game)" the parenthesis is at index 9, so 8 characters give "Gem
            // Pack" without the trailing space. With no parenthesis the length is -2, and with one
            // at index 0 it is -1, so both fall back to the full title.
            if (titleLength < 0)
            {
                titleLength = StoreProduct.localizedTitle.Length;
            }
            string title = StoreProduct.localizedTitle.Substring(0, titleLength);
            retVal.Add("Title", title);
            retVal.Add("Description", StoreProduct.localizedDescription);
            retVal.Add("Price", StoreProduct.localizedPriceString);
        }
        catch (Exception e)
        {
            retVal.Add("Error", e.Message);
        }
        return retVal;
    }

    public static IAPType toIAPType(string raw)
    {
        return (IAPType)Enum.Parse(typeof(IAPType), raw);
    }
}

public class IAPReward
{
    public IAPRewardType RewardType;
    public float RewardAmount;

    public IAPReward(IAPRewardType rewardType, float rewardAmount)
    {
        this.RewardType = rewardType;
        this.RewardAmount = rewardAmount;
    }

    public static IAPReward parseIAPReward(string raw)
    {
        // Every letter X is a separator: "<type>X250" gives the type from part 0 and 250 from part
        // 1.
        string[] parts = raw.Split("X".ToCharArray());
        IAPRewardType rewardType = TSVExtracting.asCustom<IAPRewardType>(parts, 0, s => toRewardType(s), TSVExtracting.toError<IAPRewardType>(parts));
        float rewardAmount = TSVExtracting.asFloat(parts, 1, TSVExtracting.toError<float>(parts));
        return new IAPReward(rewardType, rewardAmount);
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws on a name the enum does not define.
    /// </summary>
    public static IAPRewardType toRewardType(string raw)
    {
        return (IAPRewardType)Enum.Parse(typeof(IAPRewardType), raw);
    }
}
