// Replacement of UniRx: frame-based observables, driven by the engine's Engine.FrameStarted and pause events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }

    public static partial class Observable
    {
        /// <summary>A count (from 0) at every frame after subscription.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return Rx.Create<long>(observer =>
            {
                long count = 0;
                return EngineHooks.EachFrame(() => observer.OnNext(count++));
            });
        }

        /// <summary>0 in the frame dueTimeFrameCount frames after the one of subscription, then completes.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Create<long>(observer =>
            {
                int target = Time.frameCount + Math.Max(1, dueTimeFrameCount);
                var subscription = new SingleAssignmentDisposable();
                subscription.Disposable = EngineHooks.EachFrame(() =>
                {
                    if (Time.frameCount < target) return;
                    subscription.Dispose();
                    observer.OnNext(0L);
                    observer.OnCompleted();
                });
                return subscription;
            });
        }

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Select(TimerFrame(1, frameCountType), _ => Unit.Default);
        }

        /// <summary>Hands on each value and the completion frameCount frames later; errors at once.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Create<T>(observer =>
            {
                var queue = new Queue<KeyValuePair<int, Action>>();
                var frames = EngineHooks.EachFrame(() =>
                {
                    while (queue.Count > 0 && queue.Peek().Key <= Time.frameCount) queue.Dequeue().Value();
                });
                var subscription = System.ObservableExtensions.Subscribe(source,
                    x => queue.Enqueue(new KeyValuePair<int, Action>(Time.frameCount + frameCount, () => observer.OnNext(x))),
                    observer.OnError,
                    () => queue.Enqueue(new KeyValuePair<int, Action>(Time.frameCount + frameCount, observer.OnCompleted)));
                return StableCompositeDisposable.Create(subscription, frames);
            });
        }

        /// <summary>true when the app goes to the background, false when it comes back.</summary>
        public static IObservable<bool> EveryApplicationPause()
        {
            return Rx.Create<bool>(observer => EngineHooks.OnPause(observer.OnNext));
        }

        /// <summary>The selected value at subscription, then at each frame where it changed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Rx.Defer(() => Rx.DistinctUntilChanged(Rx.StartWith(Rx.Select(EveryUpdate(), _ => propertySelector(source)), propertySelector(source))));
        }

        /// <summary>
        /// Runs the coroutine on the engine's coroutine runner. Emits once at its end, or at every
        /// yield with publishEveryYield; then completes. Disposing stops it at its next step.
        /// </summary>
        public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false)
        {
            return Rx.Create<Unit>(observer =>
            {
                var cancel = new BooleanDisposable();
                Engine.StartCoroutine(Run(coroutine, observer, publishEveryYield, cancel));
                return cancel;
            });
        }

        static IEnumerator Run(IEnumerator coroutine, IObserver<Unit> observer, bool publishEveryYield, BooleanDisposable cancel)
        {
            while (!cancel.IsDisposed)
            {
                bool hasNext;
                try
                {
                    hasNext = coroutine.MoveNext();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    yield break;
                }
                if (cancel.IsDisposed) yield break;
                if (!hasNext)
                {
                    if (!publishEveryYield) observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    yield break;
                }
                if (publishEveryYield) observer.OnNext(Unit.Default);
                yield return coroutine.Current;
            }
        }

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return Rx.TakeUntil(source, Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target));
        }
    }
}
