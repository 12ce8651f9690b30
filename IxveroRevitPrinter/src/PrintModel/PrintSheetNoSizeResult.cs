/*
 * A failed result that also carries the rounded sheet size for which no paper matched.
 */
namespace Ixvero.RevitPrinter.PrintModel;

internal class PrintSheetNoSizeResult : PrintSheetResult
{
    internal double Height { get; set; }

    internal double Width { get; set; }
}
