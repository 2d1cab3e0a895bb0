// Replacement of UnbiasedTime: the device clock; it starts at the wall time and then follows the engine's clock (time advanced while paused included).
using System;
using UnityEngine;

public class UnbiasedTime
{
    public static UnbiasedTime Instance { get; } = new UnbiasedTime();

    readonly DateTime start = DateTime.UtcNow;
    double elapsed;
    float last;

    public DateTime Now()
    {
        float t = Time.unscaledTime;
        // An engine clock reset to zero counts on from its new start, so the device clock never goes back.
        elapsed += t >= last ? t - last : t;
        last = t;
        return start.AddSeconds(elapsed);
    }
}
