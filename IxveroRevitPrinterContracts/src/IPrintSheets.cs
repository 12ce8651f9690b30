/*
 * Prints sheets, identified by long ids, into a folder on a named printer, and lists the printers
 * available.
 */
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public interface IPrintSheets
    {
        PrintSheetsResult Print(string printerName, string folderPath, IEnumerable<long> sheets, System.Threading.CancellationToken ct);
        List<string> GetAvailablePrinters();
    }
}
