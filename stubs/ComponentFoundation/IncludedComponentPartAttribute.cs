// Stand-in for the host platform's component framework, which is not to be had here.
using System;

namespace torneTec.Veos.Components.ComponentFoundation.Attributes
{
    /// <summary>
    /// Names the port type under which a part is registered with its component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IncludedComponentPartAttribute : Attribute
    {
        public IncludedComponentPartAttribute(Type portType)
        {
            PortType = portType;
        }

        public Type PortType { get; }
    }
}
