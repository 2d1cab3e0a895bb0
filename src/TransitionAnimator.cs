using System;
using UnityEngine;
using UniRx;

/// <summary>
/// The loading-screen fade around a scene load. The screen object outlives the load; the new
/// scene ends the fade (MainArguments.MainLoaded) and destroys the Container once started.
/// </summary>
public class TransitionAnimator
{
    /// <summary>Seconds the fade takes to cover the screen.</summary>
    public const float FadeInSeconds = 0.5f;

    public GameObject Container { get; private set; }

    Animator m_animator;
    Subject<Unit> m_started = new Subject<Unit>();

    public static TransitionAnimator FromGameObject(GameObject screen)
    {
        UnityEngine.Object.DontDestroyOnLoad(screen);
        return new TransitionAnimator {
            Container = screen,
            m_animator = screen.GetComponent<Animator>()
        };
    }

    /// <summary>
    /// Emits once, when the fade has covered the screen. Subscribe before StartTransition.
    /// </summary>
    public IObservable<Unit> OnceStarted()
    {
        return m_started.Take(1);
    }

    public void StartTransition()
    {
        Debuggable.debug(this, "Start transition");
        Container.SetActive(true);
        m_animator.SetTrigger("StartTransition");
        Observable.Timer(TimeSpan.FromSeconds(FadeInSeconds))
            .Subscribe(_ => m_started.OnNext(Unit.Default))
            .AddTo(Container);
    }

    public void EndTransition()
    {
        Debuggable.debug(this, "End transition");
        m_animator.SetTrigger("EndTransition");
    }
}
