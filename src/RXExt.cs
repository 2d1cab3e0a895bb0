using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public static class RXExt
{
    /// <summary>
    /// Hides the object at once, so its OnDisable subscribers and the screen see it gone now, and
    /// destroys it at the end of the frame.
    /// </summary>
    public static void DestroyAndNotify(this GameObject go)
    {
        go.SetActive(false);
        UnityEngine.Object.Destroy(go);
    }

    /// <summary>
    /// Shows the object while the source says true and hides it while it says false.
    /// </summary>
    public static IDisposable SubscribeToActive(this IObservable<bool> source, GameObject go)
    {
        return source.Subscribe(active => go.SetActive(active));
    }

    /// <summary>
    /// Presses and releases of the button.
    /// </summary>
    public static IObservable<ButtonHeldEvent> OnButtonHeldEventsAsObservable(this Button button)
    {
        return button.OnPointerDownAsObservable().Select(_ => new ButtonHeldEvent { Type = ButtonHoldType.Down })
            .Merge(button.OnPointerUpAsObservable().Select(_ => new ButtonHeldEvent { Type = ButtonHoldType.Up }));
    }

    /// <summary>
    /// While the button is held, emits 1, 2, 3, ... at the rate the curve gives (ticks per second)
    /// for the seconds held so far. With AnimationCurve.Linear(0, 2, 1, 30) the first tick comes
    /// about half a second after the press and the rate climbs to 30 a second after one second.
    /// Letting go stops the ticks; the next press starts again from 1.
    /// </summary>
    public static IObservable<long> OnButtonHeldAsObservable(this Button button, AnimationCurve curve)
    {
        var events = button.OnButtonHeldEventsAsObservable();
        return events
            .Where(e => e.Type == ButtonHoldType.Down)
            .Select(_ => heldTicks(curve).TakeUntil(events.Where(e => e.Type == ButtonHoldType.Up)))
            .Switch();
    }

    static IObservable<long> heldTicks(AnimationCurve curve)
    {
        return Observable.Create<long>(observer => {
            float held = 0f;
            float due = 0f;
            long count = 0;
            return Observable.EveryUpdate().Subscribe(_ => {
                held += Time.deltaTime;
                due += curve.Evaluate(held) * Time.deltaTime;
                while (due >= 1f) {
                    due -= 1f;
                    observer.OnNext(++count);
                }
            });
        });
    }

    /// <summary>
    /// The first descendant with the name, nearest levels first; null if there is none.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string name)
    {
        var queue = new Queue<Transform>();
        queue.Enqueue(parent);
        while (queue.Count > 0) {
            var current = queue.Dequeue();
            foreach (Transform child in current) {
                if (child.name == name) {
                    return child;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }
}
