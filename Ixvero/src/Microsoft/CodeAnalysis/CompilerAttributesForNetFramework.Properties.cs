/*
 * Gives the partial attribute classes a read-only Version and IncludesInternals, settable only
 * from their constructors.
 */
namespace System.Runtime.CompilerServices
{
    internal sealed partial class RefSafetyRulesAttribute
    {
        public int Version { get; }
    }

    internal sealed partial class NullablePublicOnlyAttribute
    {
        public bool IncludesInternals { get; }
    }
}
