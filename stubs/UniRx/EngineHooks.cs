// Replacement of UniRx: the engine's frame and pause events, shared by UniRx's observables.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// The engine's frame and pause events, shared by UniRx's observables. When the engine's frame
    /// count goes back (Engine.Reset), the handlers of the old scene are dropped.
    /// </summary>
    static class EngineHooks
    {
        sealed class Handler : IDisposable
        {
            public List<Handler> Owner;
            public Action OnFrame;
            public Action<bool> OnPause;
            public bool Stopped;

            public void Dispose()
            {
                Stopped = true;
                Owner.Remove(this);
            }
        }

        static readonly List<Handler> frameHandlers = new List<Handler>();
        static readonly List<Handler> pauseHandlers = new List<Handler>();
        static int lastFrame;
        static bool hooked;

        static void Check()
        {
            if (!hooked)
            {
                hooked = true;
                Engine.FrameStarted += () =>
                {
                    Check();
                    foreach (var h in frameHandlers.ToArray()) if (!h.Stopped) Run(() => h.OnFrame());
                };
                Engine.ApplicationPaused += paused =>
                {
                    Check();
                    foreach (var h in pauseHandlers.ToArray()) if (!h.Stopped) Run(() => h.OnPause(paused));
                };
            }
            if (Time.frameCount < lastFrame)
            {
                frameHandlers.Clear();
                pauseHandlers.Clear();
            }
            lastFrame = Time.frameCount;
        }

        /// <summary>An exception of one handler is logged, as the engine's dispatcher would, and the others run.</summary>
        static void Run(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Calls the handler at the start of every engine frame until disposed.</summary>
        public static IDisposable EachFrame(Action onFrame)
        {
            return Add(new Handler { Owner = frameHandlers, OnFrame = onFrame });
        }

        public static IDisposable OnPause(Action<bool> onPause)
        {
            return Add(new Handler { Owner = pauseHandlers, OnPause = onPause });
        }

        static IDisposable Add(Handler handler)
        {
            Check();
            handler.Owner.Add(handler);
            return handler;
        }
    }
}
