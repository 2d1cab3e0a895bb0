/*
 * Copies every saved BaseData field from a save JSON object onto an existing player and writes
 * them back out, each under its field's name, so reading what fillJSON wrote restores the same
 * values. Enums are stored as their names and the ad history as an array of placement and time
 * objects. CloudSyncConflict is neither read nor written, so it keeps its value for the current
 * run.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Moves the BaseData fields between a player and the save JSON. A field missing from the JSON
/// keeps the value the player already has (a new player's default). Saves of older versions,
/// whose numbers may be written as text, go through LegacyBaseDataConverter.
/// </summary>
public class BaseDataConverterImpl
{
    /// <summary>
    /// Each getter gets a lambda that returns the field's current value as its fallback, so pd must
    /// already hold its defaults, for example from the BaseData constructor, before this runs.
    /// </summary>
    public virtual void fillBaseData(JSONObject j, BaseData pd)
    {
        pd.originatorId = j.asString("originatorId", () => pd.originatorId);
        pd.playerId = j.asString("playerId", () => pd.playerId);
        pd.DeviceName = j.asString("DeviceName", () => pd.DeviceName);
        pd.InstallTime = j.asLong("InstallTime", () => pd.InstallTime);
        pd.LastSaved = j.asLong("LastSaved", () => pd.LastSaved);
        pd.OriginatorLastSaveCloud = j.asLong("OriginatorLastSaveCloud", () => pd.OriginatorLastSaveCloud);
        pd.SessionNumber.Value = j.asInt("SessionNumber", () => pd.SessionNumber.Value);
        pd.LastSessionStart.Value = j.asLong("LastSessionStart", () => pd.LastSessionStart.Value);
        pd.SumOfPreviousSessionTimes.Value = j.asLong("SumOfPreviousSessionTimes", () => pd.SumOfPreviousSessionTimes.Value);
        pd.MinutesInGame = j.asLong("MinutesInGame", () => pd.MinutesInGame);
        pd.DaysRetained.Value = j.asInt("DaysRetained", () => pd.DaysRetained.Value);
        pd.PurchasesMade.Value = j.asInt("PurchasesMade", () => pd.PurchasesMade.Value);
        pd.AdsInSession = j.asInt("AdsInSession", () => pd.AdsInSession);
        pd.AdsInLifetime = j.asInt("AdsInLifetime", () => pd.AdsInLifetime);
        // A present "AdsWatched" array replaces the whole list with a new one built by
        // jsonToAdHistories; otherwise the existing list object stays.
        pd.AdsWatched = j.asCustom("AdsWatched", jsonToAdHistories, () => pd.AdsWatched);
        // Reads back the name that fillJSON writes; a name that is not a ReviewStates member makes
        // Enum.Parse throw.
        pd.ReviewState.Value = j.asCustom("ReviewState",
            f => (BaseData.ReviewStates)Enum.Parse(typeof(BaseData.ReviewStates), f.str), () => pd.ReviewState.Value);
        pd.HasReviewed.Value = j.asBool("HasReviewed", () => pd.HasReviewed.Value);
        pd.NotificationDecision.Value = j.asBool("NotificationDecision", () => pd.NotificationDecision.Value);
        pd.FBId.Value = j.asString("FBId", () => pd.FBId.Value);
        pd.Language = j.asString("Language", () => pd.Language);
        pd.SoundsOn.Value = j.asBool("SoundsOn", () => pd.SoundsOn.Value);
        pd.MusicOn.Value = j.asBool("MusicOn", () => pd.MusicOn.Value);
    }

    /// <summary>
    /// Only adds fields to j, which the caller supplies; a null DeviceName or FBId is written as an
    /// empty string, so those keys are always present.
    /// </summary>
    public virtual void fillJSON(BaseData pd, JSONObject j)
    {
        j.AddField("SaveFileVersion", pd.SaveFileVersion);
        j.AddField("originatorId", pd.originatorId);
        j.AddField("playerId", pd.playerId);
        j.AddField("DeviceName", pd.DeviceName ?? string.Empty);
        j.AddField("InstallTime", pd.InstallTime);
        j.AddField("LastSaved", pd.LastSaved);
        j.AddField("OriginatorLastSaveCloud", pd.OriginatorLastSaveCloud);
        j.AddField("SessionNumber", pd.SessionNumber.Value);
        j.AddField("LastSessionStart", pd.LastSessionStart.Value);
        j.AddField("SumOfPreviousSessionTimes", pd.SumOfPreviousSessionTimes.Value);
        j.AddField("MinutesInGame", pd.MinutesInGame);
        j.AddField("DaysRetained", pd.DaysRetained.Value);
        j.AddField("PurchasesMade", pd.PurchasesMade.Value);
        j.AddField("AdsInSession", pd.AdsInSession);
        j.AddField("AdsInLifetime", pd.AdsInLifetime);
        JSONObject ads = new JSONObject(JSONObject.Type.ARRAY);
        foreach (AdHistory ad in pd.AdsWatched)
        {
            JSONObject entry = new JSONObject(JSONObject.Type.OBJECT);
            entry.AddField("placement", ad.placement.ToString());
            entry.AddField("time", ad.time);
            ads.Add(entry);
        }
        j.AddField("AdsWatched", ads);
        j.AddField("ReviewState", pd.ReviewState.Value.ToString());
        j.AddField("HasReviewed", pd.HasReviewed.Value);
        j.AddField("NotificationDecision", pd.NotificationDecision.Value);
        j.AddField("FBId", pd.FBId.Value ?? string.Empty);
        // A null Language leaves the key out, so on load the player keeps its own value, null for
        // a new player; an empty string is written and read back as empty.
        if (pd.Language != null)
        {
            j.AddField("Language", pd.Language);
        }
        j.AddField("SoundsOn", pd.SoundsOn.Value);
        j.AddField("MusicOn", pd.MusicOn.Value);
    }

    /// <summary>
    /// Builds entries in array order, and an empty array gives an empty list. A missing placement
    /// becomes default(AdPlacement) and a missing time zero; an unknown placement name makes
    /// Enum.Parse throw.
    /// </summary>
    private static List<AdHistory> jsonToAdHistories(JSONObject array)
    {
        List<AdHistory> ads = new List<AdHistory>();
        for (int i = 0; i < array.Count; i++)
        {
            ads.Add(new AdHistory {
                placement = array[i].asCustom("placement", f => (AdPlacement)Enum.Parse(typeof(AdPlacement), f.str), () => default(AdPlacement)),
                time = array[i].asLong("time", () => 0L)
            });
        }
        return ads;
    }
}
