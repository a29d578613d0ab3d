namespace System.Runtime.CompilerServices
{
    using global::System;
    using global::System.ComponentModel;

    /// <summary>Indicates that a type or member is read only.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class IsReadOnlyAttribute : Attribute
    {
    }
}
