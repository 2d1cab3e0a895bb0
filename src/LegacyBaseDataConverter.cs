/*
 * Restores saved player and session statistics from a JSON object onto a BaseData after the base
 * converter has filled it. Each field is first read as a number; if that read falls back, the same
 * key is read as a string and parsed, and the given default is used only when both reads fall
 * back.
 */
using System;
using UnityEngine;

public class LegacyBaseDataConverter : BaseDataConverterImpl
{
    public override void fillBaseData(JSONObject j, BaseData pd)
    {
        // Runs first, so the defaults below that return pd's own values see what the base
        // converter set.
        base.fillBaseData(j, pd);
        pd.LastSaved         = asLongWithStringFallback(j, "LastSaved", () => 0);
        // Defaulting to the current value leaves LastSessionStart and InstallTime unchanged when
        // the key is absent.
        pd.LastSessionStart.Value = asLongWithStringFallback(j, "LastSessionStart", () => pd.LastSessionStart.Value);
        pd.InstallTime       = asLongWithStringFallback(j, "InstallTime",  () => pd.InstallTime);
        pd.SumOfPreviousSessionTimes.Value = asLongWithStringFallback(j, "SumOfPreviousSessionTimes", () => 0);
        // A missing DaysRetained or SessionNumber becomes -1, not 0.
        pd.DaysRetained.Value          = asIntWithStringFallback(j, "DaysRetained", () => -1);
        pd.SessionNumber.Value         = asIntWithStringFallback(j, "SessionNumber", () => -1);
        pd.PurchasesMade.Value         = asIntWithStringFallback(j, "PurchasesMade", () => 0);
        pd.AdsInLifetime     = asIntWithStringFallback(j, "AdsInLifetime", () => 0);
        pd.AdsInSession      = asIntWithStringFallback(j, "AdsInSession", () => 0);
        pd.MinutesInGame     = asLongWithStringFallback(j, "MinutesInGame", () => 0);
    }
    
    private int asIntWithStringFallback(JSONObject j, String key, Func<int> orDefault)
    {
        return JSONExtracting.asInt(j, key, () => JSONExtracting.asCustom(j, key,
            f =>
            {
                Debug.Log(key+" not found as int, parsing from: "+f);
                // int.Parse throws for text such as "12a" or values beyond int range, and this
                // lambda does not catch it.
                return int.Parse(f.str);
            }, orDefault)
        );
    }
    private long asLongWithStringFallback(JSONObject j, String key, Func<long> orDefault)
    {
        return JSONExtracting.asLong(j, key, () => JSONExtracting.asCustom(j, key,
            f => 
                {
                    Debug.Log(key+" not found as long, parsing from: "+f);
                    return long.Parse(f.str);
                }, orDefault
            )
        );
    }
}
