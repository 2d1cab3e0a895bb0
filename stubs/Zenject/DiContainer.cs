// Replacement of Zenject: DiContainer, its bindings, resolution and [Inject] injection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Bindings are kept in the order made. AsSingle shares one instance per concrete type across
    /// bindings; a singleton is stored before its members are injected, so singletons may inject
    /// each other. Injection sets [Inject] fields and properties (base classes first), then calls
    /// [Inject] methods. A List&lt;T&gt; that is not bound itself gets every binding of T.
    /// Resolving a type without a binding is an error, as in Zenject.
    /// </summary>
    public class DiContainer
    {
        readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        readonly HashSet<Type> constructing = new HashSet<Type>();
        readonly HashSet<object> injectedComponents = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public DiContainer()
        {
            Bind<DiContainer>().FromInstance(this);
        }

        public ConcreteIdBinder<TContract> Bind<TContract>()
        {
            return NewBinder<TContract>(new[] { typeof(TContract) });
        }

        /// <summary>Binds TContract itself and every interface it implements.</summary>
        public ConcreteIdBinder<TContract> BindAllInterfacesAndSelf<TContract>()
        {
            return NewBinder<TContract>(typeof(TContract).GetInterfaces().Concat(new[] { typeof(TContract) }).ToArray());
        }

        ConcreteIdBinder<TContract> NewBinder<TContract>(Type[] contracts)
        {
            var binding = new Binding { Contracts = contracts, Concrete = typeof(TContract) };
            bindings.Add(binding);
            return new ConcreteIdBinder<TContract>(binding);
        }

        /// <summary>
        /// Injects an object made outside the container. A component is injected only once per
        /// container (the scene's hook on Instantiate and a caller may both ask for it).
        /// </summary>
        public void Inject(object injectable)
        {
            if (injectable is Component && !injectedComponents.Add(injectable)) return;
            var chain = new List<Type>();
            for (var t = injectable.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(flags))
                {
                    var inject = field.GetCustomAttribute<InjectAttribute>();
                    if (inject != null) field.SetValue(injectable, Resolve(field.FieldType, inject.Id, t.Name + "." + field.Name));
                }
                foreach (var property in t.GetProperties(flags))
                {
                    var inject = property.GetCustomAttribute<InjectAttribute>();
                    if (inject != null) property.SetValue(injectable, Resolve(property.PropertyType, inject.Id, t.Name + "." + property.Name));
                }
            }
            foreach (var t in chain)
            {
                foreach (var method in t.GetMethods(flags))
                {
                    if (method.GetCustomAttribute<InjectAttribute>() == null) continue;
                    var arguments = ResolveParameters(method, t.Name + "." + method.Name);
                    Unwrapped(() => method.Invoke(injectable, arguments));
                }
            }
        }

        /// <summary>Injects each behaviour of the object and its children.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var component in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) Inject(component);
        }

        internal void ResolveNonLazy()
        {
            foreach (var binding in bindings.ToList())
            {
                if (binding.NonLazy) Provide(binding);
            }
        }

        internal void InitializeAll()
        {
            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var binding in bindings.ToList())
            {
                if (!binding.Contracts.Contains(typeof(IInitializable))) continue;
                var initializable = (IInitializable)Provide(binding);
                if (done.Add(initializable)) initializable.Initialize();
            }
        }

        object Resolve(Type type, object id, string forWhat)
        {
            var matches = bindings.Where(b => b.Contracts.Contains(type) && Equals(b.Id, id)).ToList();
            if (matches.Count == 1) return Provide(matches[0]);
            if (matches.Count == 0 && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var binding in bindings.Where(b => b.Contracts.Contains(element) && Equals(b.Id, id)).ToList()) list.Add(Provide(binding));
                return list;
            }
            throw new ZenjectException((matches.Count == 0 ? "Unable to resolve " : "Found multiple matches for ")
                + type.Name + (id != null ? " with id '" + id + "'" : "") + " while injecting " + forWhat);
        }

        object[] ResolveParameters(MethodBase method, string forWhat)
        {
            return method.GetParameters().Select(p =>
            {
                var inject = p.GetCustomAttribute<InjectAttribute>();
                return Resolve(p.ParameterType, inject != null ? inject.Id : null, forWhat);
            }).ToArray();
        }

        object Provide(Binding binding)
        {
            if (binding.HasInstance) return binding.Instance;
            if (binding.Factory != null)
            {
                if (binding.Single && binding.Made != null) return binding.Made;
                var factory = Instantiate(binding.Factory, null);
                var create = binding.Factory.GetInterfaces()
                    .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IFactory<>) && i.GetGenericArguments()[0] == binding.Concrete)
                    .GetMethod("Create");
                var made = Unwrapped(() => create.Invoke(factory, null));
                if (binding.Single) binding.Made = made;
                return made;
            }
            if (!binding.Single) return Instantiate(binding.Concrete, null);
            object single;
            if (singletons.TryGetValue(binding.Concrete, out single)) return single;
            return Instantiate(binding.Concrete, made => singletons[binding.Concrete] = made);
        }

        /// <summary>Constructs (the [Inject] constructor, else the parameterless, else the first public one), then injects.</summary>
        object Instantiate(Type type, Action<object> beforeInject)
        {
            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var constructor = constructors.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>() != null)
                ?? constructors.FirstOrDefault(c => c.GetParameters().Length == 0)
                ?? constructors.FirstOrDefault(c => c.IsPublic);
            if (constructor == null) throw new ZenjectException("No constructor to create " + type.Name);
            if (!constructing.Add(type)) throw new ZenjectException("Circular constructor dependency on " + type.Name);
            object made;
            try
            {
                var arguments = ResolveParameters(constructor, type.Name + " constructor");
                made = Unwrapped(() => constructor.Invoke(arguments));
            }
            finally
            {
                constructing.Remove(type);
            }
            if (beforeInject != null) beforeInject(made);
            Inject(made);
            return made;
        }

        /// <summary>Lets an exception thrown by reflected code out as itself.</summary>
        static object Unwrapped(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal sealed class Binding
        {
            public Type[] Contracts;
            public object Id;
            public Type Concrete;
            public bool HasInstance;
            public object Instance;
            public Type Factory;
            public object Made;
            public bool Single;
            public bool NonLazy;
        }
    }

    /// <summary>The fluent binding statement: Bind&lt;T&gt;().WithId(..).To&lt;C&gt;().FromInstance(..).AsSingle().NonLazy().</summary>
    public class ConcreteIdBinder<TContract>
    {
        readonly DiContainer.Binding binding;

        internal ConcreteIdBinder(DiContainer.Binding binding)
        {
            this.binding = binding;
        }

        public ConcreteIdBinder<TContract> WithId(object id)
        {
            binding.Id = id;
            return this;
        }

        public ConcreteIdBinder<TContract> To<TConcrete>() where TConcrete : TContract
        {
            binding.Concrete = typeof(TConcrete);
            return this;
        }

        public ConcreteIdBinder<TContract> FromInstance(TContract instance)
        {
            binding.HasInstance = true;
            binding.Instance = instance;
            return this;
        }

        /// <summary>Instances come from TFactory.Create; the factory is made and injected by the container.</summary>
        public ConcreteIdBinder<TContract> FromFactory<TConcrete, TFactory>() where TConcrete : TContract where TFactory : IFactory<TConcrete>
        {
            binding.Concrete = typeof(TConcrete);
            binding.Factory = typeof(TFactory);
            return this;
        }

        public ConcreteIdBinder<TContract> AsSingle()
        {
            binding.Single = true;
            return this;
        }

        /// <summary>Made when the scene is installed rather than on first use.</summary>
        public ConcreteIdBinder<TContract> NonLazy()
        {
            binding.NonLazy = true;
            return this;
        }
    }
}
