/*
 * Prints the chosen sheets through PrintModel.Core inside one Revit transaction on the active
 * document, then turns the outcome into a PrintSheetsResult. GetAvailablePrinters passes Core's
 * printer list straight through.
 */
using Autodesk.Revit.DB;
using Ixvero.RevitPrinter.Contracts;
using Microsoft.Extensions.Logging;
using Ixvero.RevitPrinter.PrintModel;

namespace Ixvero.RevitPrinter.RevitApp
{
    public class PrintSheets : IPrintSheets
    {
        private RevitContext _revitContext;
        private ILogger<PrintModel.Core> _logger;

        public PrintSheets(RevitContext revitContext, ILogger<PrintModel.Core> logger)
        {
            _revitContext = revitContext;
            _logger = logger;
        }

        public List<string> GetAvailablePrinters()
        {
            return PrintModel.Core.Printers;
        }

        public PrintSheetsResult Print(string printerName, string folderPath, IEnumerable<long> sheets, CancellationToken ct)
        {
            var document = _revitContext.CommandData.Application.ActiveUIDocument.Document;

            using var transaction = new Transaction(document, "Умная печать в Пилот");
            transaction.Start();

            var core = new PrintModel.Core(document, folderPath, _logger);
            var result = core.PrintByTitleBlocks(printerName, sheets, folderPath, ct);
            // Commit is reached only if printing returns. If it throws, the using disposes the
            // started transaction, and Revit rolls it back.
            transaction.Commit();

            // Select is lazy, so new PrintedSheet objects are built each time the returned
            // sequence is enumerated.
            return new PrintSheetsResult(result.OperationCanceled,
                result.DialogsCanceled,
                result.FailedSheetsMessage,
                result.PrintSheetResults.Select(x => new PrintedSheet(x.Message, x.PrintedPath, x.IsSuccess, x.TitleBlockId)));
        }
    }
}
