// Replacement of UniRx: ReactiveCollection<T> and its change events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public int Index { get; private set; }
        public T Value { get; private set; }

        public CollectionAddEvent(int index, T value) : this() { Index = index; Value = value; }

        public override string ToString() { return string.Format("Index:{0} Value:{1}", Index, Value); }
    }

    /// <summary>A list that notifies adds and count changes.</summary>
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        // Created on first use: an engine copy of a serialized object gets its own.
        [NonSerialized] System.Reactive.Subjects.Subject<CollectionAddEvent<T>> addedField;
        [NonSerialized] System.Reactive.Subjects.Subject<int> countChangedField;

        System.Reactive.Subjects.Subject<CollectionAddEvent<T>> added { get { return addedField ?? (addedField = new System.Reactive.Subjects.Subject<CollectionAddEvent<T>>()); } }
        System.Reactive.Subjects.Subject<int> countChanged { get { return countChangedField ?? (countChangedField = new System.Reactive.Subjects.Subject<int>()); } }

        public ReactiveCollection() { }

        public ReactiveCollection(IEnumerable<T> collection) : base(new List<T>(collection)) { }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged.OnNext(Count);
        }

        /// <summary>
        /// Only the count change is sent here, where UniRx also sends a remove event; setting an
        /// item through the indexer sends nothing in this stub, where UniRx sends a replace event.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            countChanged.OnNext(Count);
        }

        /// <summary>
        /// UniRx also sends a reset event when clearing, which this stub has no observable for.
        /// </summary>
        protected override void ClearItems()
        {
            int before = Count;
            base.ClearItems();
            if (before > 0) countChanged.OnNext(Count);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() { return added; }

        /// <summary>With notifyCurrentCount, each subscriber first gets the count at subscription.</summary>
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            if (!notifyCurrentCount) return countChanged;
            return RxObservable.Defer(() => RxObservable.StartWith(countChanged, Count));
        }
    }
}
