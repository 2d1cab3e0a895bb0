// Analytics service stand-in: the device's advertising id, from AttributionID.AdId (a new id per run unless the host sets one).
using System;
using UnityEngine;

public static class AttributionID
{
    public static string AdId = Guid.NewGuid().ToString();

    public static string GetAdId()
    {
        Debug.Log("AttributionID: advertising id " + AdId);
        return AdId;
    }
}
