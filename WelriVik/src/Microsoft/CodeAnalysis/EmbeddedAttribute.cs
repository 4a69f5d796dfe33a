/*
 * Marker attribute for types embedded in this assembly; because of the Conditional attribute, uses
 * of it are dropped unless the Embedded symbol is defined.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false)]
    [System.Diagnostics.Conditional("Embedded")]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
