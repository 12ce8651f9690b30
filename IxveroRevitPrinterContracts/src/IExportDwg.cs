/*
 * Contract for exporting a parsed project's printed sheets as DWG into a temporary folder, with
 * export options and cancellation.
 */
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public interface IExportDwg
    {
        void Export(
            ProjectParseResponse projectParseResponse,
            IEnumerable<PrintedSheet> printedSheetResults,
            string tempDwgFolder,
            string dwgOpts,
            System.Threading.CancellationToken ct
        );


    }
}
