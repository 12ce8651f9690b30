/*
 * Identifies the output format a print target produces.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public enum PrintTargetFormat
    {
        Pdf,
        Xps
    }
}
