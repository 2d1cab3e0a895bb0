/*
 * Pairs an ad show result with the ad network that served it.
 */
using UnityEngine;

public class AdResult
{
    public AdService.V2PShowResult result;

    public AdNetwork network;
}
