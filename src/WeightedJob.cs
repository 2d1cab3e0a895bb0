/*
 * Chains jobs into one progress stream from 0 to 1 and runs them one after another. Each job's
 * share of the range is proportional to its Weight. A plain Action becomes a job that runs one
 * frame later.
 */
using System;
using UniRx;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class WeightedJob
{
    public IObservable<float> job;
    public float Weight = 1;

    public WeightedJob(Action a)
    {
        this.job = ActionToObservable(a);
    }

    public WeightedJob(IObservable<float> j)
    {
        this.job = j;
    }

    public WeightedJob(float w, IObservable<float> j)
    {
        this.Weight = w;
        this.job = j;
    }

    private static float stepSize = 10;

    public IObservable<float> weightedJob()
    {
        // Emits 0, the job's values times Weight, then Weight, each delayed 10 ms.
        return Observable.Return(0f).Delay(TimeSpan.FromMilliseconds(stepSize)).Concat(this.job.Select(p => p * this.Weight).Delay(TimeSpan.FromMilliseconds(stepSize))).Concat(Observable.Return(this.Weight).Delay(TimeSpan.FromMilliseconds(stepSize)));
    }

    public static IObservable<float> AsObservable(IEnumerable<WeightedJob> jobs)
    {
        var startStep = 0.15f;
        var itemScale = 1f - startStep;
        float max = jobs.Aggregate(0f, (accu, wj) => accu + wj.Weight);

        // A job value p maps to 0.85p plus the earlier weights plus 0.15 of the job's own weight,
        // all divided by the total weight. For example, weights 1 and 3 (total 4) give 0.0375 to
        // 0.25, then 0.3625 to 1.
        return jobs.Aggregate(new Tuple<float, IObservable<float>>(0f, Observable.Return(0f)),
        (agg, sj) => new Tuple<float, IObservable<float>>(
            agg.Item1 + sj.Weight,
            agg.Item2.Concat(sj.weightedJob().Select(p => itemScale * p + agg.Item1 + startStep * sj.Weight))
        )).
        Item2.Select(progress => progress / max);
    }

    public static IObservable<float> ActionToObservable(Action a)
    {
        // Emits 0.5 after the action runs, which weightedJob scales to the job's halfway point.
        return Observable.TimerFrame(1).Select(_ =>
        {
            a(); return 0.5f;
        });
    }
}
