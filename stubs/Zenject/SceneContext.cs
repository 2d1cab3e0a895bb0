// Replacement of Zenject: SceneContext, the component that installs, injects and initializes a scene.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Awake (before every other component's): runs the installers (the Installers list, else the
    /// MonoInstallers on this object), creates the NonLazy singletons, injects every component of
    /// the scene's objects, then of every object instantiated later, and calls Initialize on the
    /// bound IInitializables in binding order.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        void Awake()
        {
            Container = new DiContainer();
            var installers = Installers != null && Installers.Count > 0 ? Installers : new List<MonoInstaller>(GetComponents<MonoInstaller>());
            foreach (var installer in installers) installer.InstallTo(Container);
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
