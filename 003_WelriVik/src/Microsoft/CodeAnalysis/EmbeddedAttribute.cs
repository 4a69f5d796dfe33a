using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Compiled in only when the Embedded symbol is defined.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum, AllowMultiple = false)]
    [System.Diagnostics.Conditional("Embedded")]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
