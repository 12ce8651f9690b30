/*
 * Describes one configured PDF target, set up as either a single printer queue or a
 * portrait/landscape queue pair.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public sealed class PdfPrintTargetConfiguration
    {
        public string Name { get; set; }
        public string? PrinterName { get; set; }
        public string? PortraitPrinterName { get; set; }
        public string? LandscapePrinterName { get; set; }
    }
}
