// Replacement of UniRx: AddTo, which ties a subscription to the life of a game object.
using System;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the object is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, component.gameObject);
        }
    }
}
