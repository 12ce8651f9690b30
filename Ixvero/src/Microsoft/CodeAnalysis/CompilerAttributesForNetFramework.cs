#pragma warning disable 1591

namespace Microsoft.CodeAnalysis
{
    using System;

    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }
}
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The version number passed here is stored as given, with no range check.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }

    internal sealed class IsReadOnlyAttribute : Attribute
    {
        public IsReadOnlyAttribute()
        {
        }
    }

    internal sealed class IsByRefLikeAttribute : Attribute
    {
        public IsByRefLikeAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullablePublicOnlyAttribute : Attribute
    {
        /// <summary>
        /// The flag is stored unchanged; the Module-only usage above allows one instance per
        /// module.
        /// </summary>
        public NullablePublicOnlyAttribute(bool includesInternals) => IncludesInternals = includesInternals;
    }

    /// <summary>
    /// Restricted to parameters, with a single non-inherited use each.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class ScopedRefAttribute : Attribute
    {
        public ScopedRefAttribute()
        {
        }
    }

    internal sealed class ParamCollectionAttribute : Attribute
    {
        public ParamCollectionAttribute()
        {
        }
    }

    internal sealed class IsUnmanagedAttribute : Attribute
    {
        public IsUnmanagedAttribute()
        {
        }
    }
}
