// Stand-in for the host platform's component framework, which is not to be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using torneTec.Veos.Components.ComponentFoundation.Attributes;

namespace torneTec.Veos.Components.ComponentFoundation.Base
{
    public abstract class ComponentBase
    {
        private readonly Dictionary<Type, object> parts = new Dictionary<Type, object>();

        /// <summary>
        /// The host's call that sets the component up: its parts are created, then connected.
        /// </summary>
        public void Initialize()
        {
            CreateParts();
            ConnectRequiredInternal();
        }

        /// <summary>
        /// The host's call for a port: the part registered under the port type, handed out only
        /// when the component provides that type.
        /// </summary>
        public T GetPort<T>() where T : class
        {
            var provided = GetType().GetCustomAttributes<MultiPortProviderAttribute>().Any(a => a.PortType == typeof(T));
            if (!provided || !parts.TryGetValue(typeof(T), out var part))
            {
                throw new InvalidOperationException($"{GetType().Name} provides no part for {typeof(T).Name}.");
            }

            return (T)part;
        }

        protected abstract void CreateParts();

        protected abstract void ConnectRequiredInternal();

        protected T CreateIncludedComponentPart<T>() where T : new()
        {
            var part = new T();
            parts[typeof(T).GetCustomAttribute<IncludedComponentPartAttribute>().PortType] = part;
            return part;
        }
    }
}
