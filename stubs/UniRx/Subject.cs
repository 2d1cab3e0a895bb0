// Replacement of UniRx: Subject<T>, handing on to System.Reactive's subject.
using System;

namespace UniRx
{
    public class Subject<T> : System.Reactive.Subjects.ISubject<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) { inner.OnNext(value); }
        public void OnError(Exception error) { inner.OnError(error); }
        public void OnCompleted() { inner.OnCompleted(); }
        public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
    }
}
