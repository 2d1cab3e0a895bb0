// Replacement of UniRx: ReactiveProperty<T> and ReadOnlyReactiveProperty<T>.
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>
    /// A value that notifies its subscribers when it changes (equal values are skipped). A
    /// subscriber first gets the current value, if the property has one: one built from an
    /// observable has none until the observable (or an assignment) gives it one.
    /// </summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        static readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

        // Created on first use: an engine copy of a serialized object gets its own.
        [NonSerialized] System.Reactive.Subjects.Subject<T> subjectField;
        T value;
        bool hasValue;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
            hasValue = true;
        }

        public ReactiveProperty(IObservable<T> source)
        {
            System.ObservableExtensions.Subscribe(source, x => Value = x, e => Subject.OnError(e));
        }

        System.Reactive.Subjects.Subject<T> Subject
        {
            get { return subjectField ?? (subjectField = new System.Reactive.Subjects.Subject<T>()); }
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (hasValue && comparer.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            hasValue = true;
            Subject.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (hasValue) observer.OnNext(value);
            return Subject.Subscribe(observer);
        }

        public override string ToString()
        {
            return value == null ? "(null)" : value.ToString();
        }
    }

    /// <summary>A ReactiveProperty that only its source observable sets.</summary>
    public class ReadOnlyReactiveProperty<T> : IObservable<T>
    {
        readonly ReactiveProperty<T> inner;

        public ReadOnlyReactiveProperty(IObservable<T> source) { inner = new ReactiveProperty<T>(source); }

        public T Value { get { return inner.Value; } }

        public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }

        public override string ToString() { return inner.ToString(); }
    }
}
