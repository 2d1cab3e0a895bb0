// Replacement of UniRx: Observable factories and operators, handing on to System.Reactive.Linq.
using System;
using System.Collections.Generic;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// The factories and operators that the game calls, under UniRx's names. Time-based ones run on
    /// Scheduler.MainThread (the engine's game clock).
    /// </summary>
    public static partial class Observable
    {
        // factories

        public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }
        public static IObservable<T> Empty<T>() { return Rx.Empty<T>(); }
        public static IObservable<T> Never<T>() { return Rx.Never<T>(); }
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) { return Rx.Create(subscribe); }
        public static IObservable<long> Timer(TimeSpan dueTime) { return Rx.Timer(dueTime, Scheduler.MainThread); }
        public static IObservable<long> Interval(TimeSpan period) { return Rx.Interval(period, Scheduler.MainThread); }
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) { return Rx.Merge(sources); }
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) { return Rx.ToObservable(source); }

        // operators

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) { return Rx.Select(source, selector); }
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where(source, predicate); }
        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector) { return Rx.SelectMany(source, selector); }
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) { return Rx.Skip(source, count); }
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) { return Rx.TakeUntil(source, other); }
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) { return Rx.DistinctUntilChanged(source); }
        public static IObservable<T> StartWith<T>(this IObservable<T> source, params T[] values) { return Rx.StartWith(source, values); }
        public static IObservable<T> Concat<T>(this IObservable<T> first, IObservable<T> second) { return Rx.Concat(first, second); }
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] others)
        {
            var all = new IObservable<T>[others.Length + 1];
            all[0] = first;
            others.CopyTo(all, 1);
            return Rx.Merge(all);
        }
        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) { return Rx.Merge(sources); }
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) { return Rx.Switch(sources); }
        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) { return Rx.CombineLatest(left, right, selector); }
        public static IObservable<IList<T>> CombineLatest<T>(this IEnumerable<IObservable<T>> sources) { return Rx.CombineLatest(sources); }
        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) { return Rx.Zip(left, right, selector); }
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Delay(source, dueTime, Scheduler.MainThread); }
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) { return Rx.Timeout(source, dueTime, Scheduler.MainThread); }
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) { return Rx.AsObservable(source); }
        /// <summary>One subscription to the source shared by every subscriber.</summary>
        public static IObservable<T> Share<T>(this IObservable<T> source) { return Rx.RefCount(Rx.Publish(source)); }
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> handler) where TException : Exception { return Rx.Catch(source, handler); }

        /// <summary>Completes instead of failing; errors of other types still fail.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
        {
            return Rx.Catch(source, (TException e) => { errorAction(e); return Rx.Empty<T>(); });
        }

        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) { return new ReactiveProperty<T>(source); }
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) { return new ReadOnlyReactiveProperty<T>(source); }
    }

    /// <summary>
    /// Subscribe with a delegate, for files that import UniRx but not System. It carries an unused
    /// optional last parameter, so that where a file imports System too, System.Reactive's
    /// System.ObservableExtensions.Subscribe (same behaviour) is the better match instead of an
    /// ambiguous one.
    /// </summary>
    public static class ObservableExtensions
    {
        public struct SystemFirst { }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, SystemFirst _ = default(SystemFirst))
        {
            return System.ObservableExtensions.Subscribe(source, onNext);
        }
    }
}
