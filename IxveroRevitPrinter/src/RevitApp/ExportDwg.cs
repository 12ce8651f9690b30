/*
 * Exports sheets to DWG with one export per sheet. Title blocks are grouped by their owning sheet,
 * and each sheet is exported into its own numbered subfolder of the temp folder. The resulting
 * file path is written to the DwgPath of every parsed sheet whose title block belongs to that
 * sheet. Cancellation is checked before each sheet.
 */
using Autodesk.Revit.DB;
using Ixvero.RevitPrinter.Contracts;
using Microsoft.Extensions.Logging;
using RevitCompat;

namespace Ixvero.RevitPrinter.RevitApp
{
    /// <summary>
    /// Экспортирует dwg в указанную папку.
    /// <para>Листы с одинаковыми видами будут сгруппированы и обработаны вместе.</para>
    /// <para>Для листа будет указан свой dwg с необходимым видом.</para>
    /// </summary>
    public class ExportDwg : IExportDwg
    {
        RevitContext _revitContext;
        ILogger<ExportDwg> _logger;

        public ExportDwg(RevitContext revitContext, ILogger<ExportDwg> logger)
        {
            _revitContext = revitContext;
            _logger = logger;
        }

        public void Export(ProjectParseResponse projectParseResponse, IEnumerable<PrintedSheet> printedSheetResults, string tempDwgFolder, string? dwgOpts, CancellationToken ct)
        {
            Document doc = _revitContext.Doc;
            var groupedViews = printedSheetResults
                        .Select(x => doc.GetElement(x.TitleBlockId))
                        .GroupBy(titleBlock => titleBlock.OwnerViewId);

            // A null setup name uses default options; otherwise the document's predefined setup of
            // that name is loaded. In both cases MergedViews is set, which asks Revit to merge
            // views into the DWG itself rather than export them as references.
            DWGExportOptions dwgExportOptions = dwgOpts == null ? new DWGExportOptions() : DWGExportOptions.GetPredefinedOptions(doc, dwgOpts);
            dwgExportOptions.MergedViews = true;

            int i = 0;

            var files = Directory.GetFiles(tempDwgFolder);

            foreach (var group in groupedViews)
            {
                ct.ThrowIfCancellationRequested();

                ElementId sheetElementId = group.Key;
                var viewSheet = doc.GetElement<ViewSheet>(sheetElementId);

                // Folders are numbered in group order: title blocks on sheets A, A and B give
                // folders 0 and 1. The counter also advances when an export fails.
                string folderPath = Path.Combine(tempDwgFolder, i.ToString());
                _logger.LogInformation("Папка-контейнер для dwg: {dwgFolder}, итерация: {i}", folderPath, i);
                Directory.CreateDirectory(folderPath);
                i++;

                if (doc.Export(folderPath, string.Empty, [sheetElementId], dwgExportOptions))
                {
                    var allFiles = Directory.GetFiles(folderPath);
                    // The new file is the first .dwg in this folder that was not in the previous
                    // listing. First throws InvalidOperationException if there is none.
                    var createdFile = allFiles.Except(files).First(x => x.EndsWith(".dwg", StringComparison.InvariantCultureIgnoreCase));
                    files = allFiles;

                    foreach (var titleBlock in group)
                    {
                        // In the A, A, B example, both title blocks on sheet A receive the same
                        // DWG path.
                        projectParseResponse.Sheets.First(x => x.TitleBlockId == titleBlock.Id.GetValue()).DwgPath = createdFile;
                    }
                }
                else
                {
                    _logger.LogWarning("Unable to export dwg for {view}", sheetElementId.ToString());
                }
            }
        }
    }
}
