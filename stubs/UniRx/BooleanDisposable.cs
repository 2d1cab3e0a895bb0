// Replacement of UniRx: BooleanDisposable, a disposable that only records that it was disposed.
using System;

namespace UniRx
{
    public sealed class BooleanDisposable : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose() { IsDisposed = true; }
    }
}
