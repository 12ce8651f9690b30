/*
 * Describes whether a print target configuration was absent, valid or invalid.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public enum PrintTargetConfigurationState
    {
        MissingOrEmpty,
        Valid,
        Invalid
    }
}
