// Ad service stand-in: runs an ad's callbacks on the next engine frame, as an ad shown to its end reports.
using System;
using UnityEngine;

internal static class AdFrames
{
    public static void Next(Action action)
    {
        Action once = null;
        once = () => { Engine.FrameStarted -= once; action(); };
        Engine.FrameStarted += once;
    }
}
