// Replacement of Zenject: MonoInstaller, a component that adds bindings to the scene's container.
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();

        internal void InstallTo(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }
}
