// Analytics service stand-in: the device's advertising id, from AttributionID.AdId (a new id per run).
using System;
using UnityEngine;

public static class AttributionID
{
    static readonly string AdId = Guid.NewGuid().ToString();

    public static string GetAdId()
    {
        Debug.Log("AttributionID: advertising id " + AdId);
        return AdId;
    }
}
