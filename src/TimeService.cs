/*
 * Keeps a reference pair of unbiased UTC ticks and unscaled Unity time, taken at injection, on the
 * next frame, and one frame after each resume from pause.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class TimeService
{
    long zeroTicks = 0;

    float zeroUnityTime = 0;

    [Inject(Id = "Root")]
    GameObject root;

    [Inject]
    void Init()
    {
        this.SyncUnbiasedTime();
        // AddTo ties these subscriptions to the Root object, so they end when it is destroyed.
        Observable.NextFrame().Subscribe(_ => this.SyncUnbiasedTime()).AddTo(this.root);
        Observable.EveryApplicationPause().Where(p => !p).DelayFrame(1).Subscribe(_ => this.SyncUnbiasedTime()).AddTo(this.root);
    }

    public DateTime NowUTC()
    {
        return UnbiasedTime.Instance.Now();
    }

    public long NowTicks()
    {
        return UnbiasedTime.Instance.Now().Ticks;
    }

    void SyncUnbiasedTime()
    {
        this.zeroTicks = this.NowUTC().Ticks;
        this.zeroUnityTime = Time.unscaledTime;
    }

}
