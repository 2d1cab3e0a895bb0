// Replacement of Zenject: SceneContext, the component that installs, injects and initializes a scene.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Awake (before every other component's): runs the MonoInstallers on this object, creates the NonLazy singletons, injects every component of
    /// the scene's objects, then of every object instantiated later, and calls Initialize on the
    /// bound IInitializables in binding order.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public DiContainer Container { get; private set; }

        void Awake()
        {
            Container = new DiContainer();
            foreach (var installer in GetComponents<MonoInstaller>()) installer.InstallTo(Container);
            Container.ResolveNonLazy();
            foreach (var gameObject in new List<GameObject>(Engine.Objects)) Container.InjectGameObject(gameObject);
            Engine.Instantiated += OnInstantiated;
            Container.InitializeAll();
        }

        void OnInstantiated(GameObject clone)
        {
            Container.InjectGameObject(clone);
        }

        void OnDestroy()
        {
            Engine.Instantiated -= OnInstantiated;
        }
    }
}
