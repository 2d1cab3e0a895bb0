// Replacement of Zenject: IInitializable, IFactory<T> and ZenjectException.
using System;

namespace Zenject
{
    /// <summary>Bound services called once, in binding order, after the scene is installed and injected.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>A factory for FromFactory bindings; the container injects it before calling Create.</summary>
    public interface IFactory<TValue>
    {
        TValue Create();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }
}
