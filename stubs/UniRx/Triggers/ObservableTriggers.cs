// Replacement of UniRx: trigger components that turn the engine's OnDestroy/OnDisable/pointer calls into observables.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    /// <summary>
    /// Raises on OnDestroy and then disposes what was added to it (AddTo). The engine sends
    /// OnDestroy only to components that woke; while its object is inactive, the trigger also
    /// checks each frame whether the object was destroyed.
    /// </summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        [NonSerialized] bool destroyed;
        [NonSerialized] System.Reactive.Subjects.Subject<Unit> onDestroy;
        [NonSerialized] List<IDisposable> disposeOnDestroy;
        [NonSerialized] IDisposable watch;

        void OnDestroy()
        {
            if (destroyed) return;
            destroyed = true;
            if (watch != null) watch.Dispose();
            if (disposeOnDestroy != null) foreach (var d in disposeOnDestroy) d.Dispose();
            disposeOnDestroy = null;
            if (onDestroy != null)
            {
                onDestroy.OnNext(Unit.Default);
                onDestroy.OnCompleted();
            }
        }

        void WatchWhileInactive()
        {
            if (watch != null || gameObject.activeInHierarchy) return;
            watch = EngineHooks.EachFrame(() => { if (this == null) OnDestroy(); });
        }

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (destroyed) return Rx.Return(Unit.Default);
            WatchWhileInactive();
            return onDestroy ?? (onDestroy = new System.Reactive.Subjects.Subject<Unit>());
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (destroyed)
            {
                disposable.Dispose();
                return;
            }
            WatchWhileInactive();
            (disposeOnDestroy ?? (disposeOnDestroy = new List<IDisposable>())).Add(disposable);
        }
    }

    public class ObservableDisableTrigger : MonoBehaviour
    {
        [NonSerialized] System.Reactive.Subjects.Subject<Unit> onDisable;

        void OnDisable()
        {
            if (onDisable != null) onDisable.OnNext(Unit.Default);
        }

        void OnDestroy()
        {
            if (onDisable != null) onDisable.OnCompleted();
        }

        public IObservable<Unit> OnDisableAsObservable()
        {
            return onDisable ?? (onDisable = new System.Reactive.Subjects.Subject<Unit>());
        }
    }

    public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Nothing completes this stream when the object is destroyed, unlike UniRx's trigger,
        /// which completes it in OnDestroy.
        /// </summary>
        [NonSerialized] System.Reactive.Subjects.Subject<PointerEventData> onPointerDown;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (onPointerDown != null) onPointerDown.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            return onPointerDown ?? (onPointerDown = new System.Reactive.Subjects.Subject<PointerEventData>());
        }
    }

    public class ObservablePointerUpTrigger : MonoBehaviour, IPointerUpHandler
    {
        /// <summary>
        /// As with the press trigger, destruction does not complete this stream here, unlike UniRx.
        /// </summary>
        [NonSerialized] System.Reactive.Subjects.Subject<PointerEventData> onPointerUp;

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (onPointerUp != null) onPointerUp.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            return onPointerUp ?? (onPointerUp = new System.Reactive.Subjects.Subject<PointerEventData>());
        }
    }

    public static class ObservableTriggerExtensions
    {
        static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var trigger = gameObject.GetComponent<T>();
            return trigger != null ? trigger : gameObject.AddComponent<T>();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Rx.Return(Unit.Default);
            return GetOrAdd<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Rx.Empty<Unit>();
            return GetOrAdd<ObservableDisableTrigger>(gameObject).OnDisableAsObservable();
        }

        /// <summary>The pointer presses the engine's event system sends to the component's object.</summary>
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Rx.Empty<PointerEventData>();
            return GetOrAdd<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Rx.Empty<PointerEventData>();
            return GetOrAdd<ObservablePointerUpTrigger>(component.gameObject).OnPointerUpAsObservable();
        }
    }
}
