/*
 * Immutable outcome of a print run: two cancellation flags, the failed sheets as one string, and
 * the results for each sheet.
 */
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public class PrintSheetsResult
    {
        public PrintSheetsResult(bool canceled, bool dialogsCanceled, string failedSheets, IEnumerable<PrintedSheet> printedSheets)
        {
            Canceled = canceled;
            DialogsCanceled = dialogsCanceled;
            FailedSheets = failedSheets;
            // Keeps the sequence it is given as is; a lazy enumerable is not run here.
            PrintedSheets = printedSheets;
        }

        public bool Canceled { get; }
        public bool DialogsCanceled { get; }
        public string FailedSheets { get; }
        public IEnumerable<PrintedSheet> PrintedSheets { get; }
    }
}
