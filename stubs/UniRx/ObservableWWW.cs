// Replacement of UniRx: ObservableWWW, requests through the engine's WWW as observables.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<WWW> GetWWW(string url)
        {
            return Fetch(() => new WWW(url));
        }

        public static IObservable<WWW> PostWWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            return Fetch(() => new WWW(url, postData, headers));
        }

        /// <summary>
        /// Starts the request at subscription and checks it then and at each frame: the finished
        /// WWW, or a WWWErrorException when it has an error.
        /// </summary>
        static IObservable<WWW> Fetch(Func<WWW> request)
        {
            return Rx.Create<WWW>(observer =>
            {
                var www = request();
                var polling = new SerialDisposable();
                Func<bool> check = () =>
                {
                    if (!www.isDone) return false;
                    polling.Dispose();
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        observer.OnError(new WWWErrorException(www));
                    }
                    else
                    {
                        observer.OnNext(www);
                        observer.OnCompleted();
                    }
                    return true;
                };
                if (!check()) polling.Disposable = System.ObservableExtensions.Subscribe(Observable.EveryUpdate(), _ => check());
                return polling;
            });
        }
    }

    /// <summary>A request that finished with an error; WWW holds it (its error and any response).</summary>
    public class WWWErrorException : Exception
    {
        public WWW WWW { get; private set; }

        public WWWErrorException(WWW www) : base(www.error)
        {
            WWW = www;
        }
    }
}
