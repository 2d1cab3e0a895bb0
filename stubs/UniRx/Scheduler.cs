// Replacement of UniRx: Scheduler.MainThread, a System.Reactive scheduler on the engine's game clock.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        /// <summary>Runs due work at the start of engine frames, by the game clock (Time.time). No threads.</summary>
        public static readonly IScheduler MainThread = new MainThreadScheduler();
    }

    /// <summary>
    /// Work is due when Time.time reaches its time; due work runs once per frame, at
    /// Engine.FrameStarted, earliest first; work scheduled while running waits for the next frame.
    /// A periodic item fires at most once a frame and does not catch up after a clock jump (time
    /// passed in the background). When the clock goes back (an engine reset) pending work is dropped.
    /// </summary>
    sealed class MainThreadScheduler : IScheduler, ISchedulerPeriodic, IServiceProvider
    {
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        const double Tolerance = 1e-3;

        sealed class Item : IDisposable
        {
            public double Due;
            public long Order;
            public bool Periodic;
            public double Period;
            public Action Run;
            public bool Cancelled;

            public void Dispose() { Cancelled = true; }
        }

        readonly List<Item> items = new List<Item>();
        long order;
        double lastClock;

        public MainThreadScheduler()
        {
            Engine.FrameStarted += OnFrame;
        }

        static double Clock { get { return Time.time; } }

        public DateTimeOffset Now { get { return Epoch + TimeSpan.FromSeconds(Clock); } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            var item = new Item { Due = Clock + Math.Max(0, dueTime.TotalSeconds) };
            item.Run = () => inner.Disposable = action(this, state);
            Add(item);
            return StableCompositeDisposable.Create(item, inner);
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var item = new Item { Periodic = true, Period = Math.Max(0, period.TotalSeconds) };
            item.Due = Clock + item.Period;
            item.Run = () => state = action(state);
            Add(item);
            return item;
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(ISchedulerPeriodic) ? this : null;
        }

        void Add(Item item)
        {
            DropIfReset();
            item.Order = order++;
            items.Add(item);
        }

        void DropIfReset()
        {
            if (Clock < lastClock) items.Clear();
            lastClock = Clock;
        }

        void OnFrame()
        {
            DropIfReset();
            double now = Clock;

            var due = items.FindAll(i => i.Cancelled || i.Due <= now + Tolerance);
            items.RemoveAll(i => i.Cancelled || i.Due <= now + Tolerance);
            due.Sort((a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.Order.CompareTo(b.Order));
            foreach (var item in due)
            {
                if (item.Cancelled) continue;
                try
                {
                    item.Run();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (item.Periodic && !item.Cancelled)
                {
                    item.Due += item.Period;
                    if (item.Due <= now + Tolerance) item.Due = now + item.Period;
                    items.Add(item);
                }
            }
        }
    }
}
