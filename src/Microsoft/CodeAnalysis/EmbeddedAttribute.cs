/*
 * Declares an empty, sealed, internal attribute that may be placed on assemblies, types,
 * constructors, methods, properties, fields, events and delegates; it holds no data, so only its
 * presence on a target carries meaning.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Both code-analysis suppressions apply to this class because it is empty and never
    /// constructed by code in this document.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "CA1040", Justification = "Special Attributes")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "CA1812", Justification = "Special Attributes")]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
