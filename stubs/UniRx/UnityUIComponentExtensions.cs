// Replacement of UniRx: bindings between observables and the engine's UI widgets.
using System;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IDisposable SubscribeToText(this IObservable<string> source, Text text)
        {
            return System.ObservableExtensions.Subscribe(source, x => text.text = x);
        }

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
        {
            return System.ObservableExtensions.Subscribe(source, x => text.text = x.ToString());
        }

        public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable)
        {
            return System.ObservableExtensions.Subscribe(source, x => selectable.interactable = x);
        }

        /// <summary>A Unit at each click, from the button's onClick listeners.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityEngine.Events.UnityAction listener = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(listener);
                return System.Reactive.Disposables.Disposable.Create(() => button.onClick.RemoveListener(listener));
            });
        }
    }
}
