// Replacement of Zenject: [Inject], marking fields, properties and methods the container fills or calls.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        /// <summary>Picks the binding made with WithId(Id).</summary>
        public object Id { get; set; }
    }
}
