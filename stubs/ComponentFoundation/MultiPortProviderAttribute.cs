// Stand-in for the host platform's component framework, which is not to be had here.
using System;

namespace torneTec.Veos.Components.ComponentFoundation.Attributes
{
    /// <summary>
    /// Names a port type that the component hands out to the host.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MultiPortProviderAttribute : Attribute
    {
        public MultiPortProviderAttribute(Type portType)
        {
            PortType = portType;
        }

        public Type PortType { get; }
    }
}
