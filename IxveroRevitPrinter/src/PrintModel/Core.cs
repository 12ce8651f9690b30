/*
 * Prints Revit sheets chosen by their title block element ids and collects one outcome per sheet
 * in a PrintSheetResultsHandler. PrintByTitleBlocks resolves the ids to title blocks and readies
 * the document's shared PrintManager through PresetPrintManager. It then hands each title block to
 * a Core2 instance, which sets paper, orientation, margins and file name and submits the job. For
 * clawPDF, sheets are split into landscape and portrait groups with their own printers, and each
 * successful PDF is awaited until it stops growing. The finally block restores the print range
 * captured in the constructor and deletes the temporary print settings Core2 saved.
 */
using System.Drawing.Printing;
using System.Security.Principal;
using Autodesk.Revit.DB;
using RevitCompat;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using PrintRange = Autodesk.Revit.DB.PrintRange;

namespace Ixvero.RevitPrinter.PrintModel;

/// <summary>
/// Предоставляет функциональность для печати ведомостей по основным надписям.
/// </summary>
public class Core
{
    private readonly string _defaultPrintFolder;
    private readonly Document _document;
    private readonly ILogger _logger;
    /// <summary>
    /// Print range active when this object was built; it is written back after every
    /// PrintByTitleBlocks call, so the user's range outlives the PrintRange.Current set for
    /// printing.
    /// </summary>
    private readonly PrintRange _userPrintRange;
        
    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="Core" />.
    /// </summary>
    /// <param name="document">Документ, в котором осуществляется печать ведомостей.</param>
    /// <param name="defaultPrintFolder">Папка по умолчанию для печати.</param>
    /// <param name="logger">Журнал.</param>
    public Core(Document document, string defaultPrintFolder, ILogger logger)
    {
        _document = document;
        _logger = logger;
        _defaultPrintFolder = defaultPrintFolder;
        _userPrintRange = document.PrintManager.PrintRange;
    }

    /// <summary>
    /// Список установленных в системе принтеров.
    /// </summary>
    public static List<string> Printers => PrinterSettings.InstalledPrinters.Cast<string>().ToList();

    /// <summary>
    /// Печатает основные надписи, соответствующие указанным идентификаторам, на указанном принтере.
    /// </summary>
    /// <param name="printerName">Имя принтера для печати.</param>
    /// <param name="sheets">Список идентификаторов основных надписей для печати.</param>
    /// <param name="path">Путь к папке, в которую будут сохранены распечатанные документы.</param>
    /// <param name="cancellationToken">Токен отмены операции.</param>
    /// <returns>Результаты печати в виде объекта PrintSheetResultsHandler.</returns>
    public PrintSheetResultsHandler PrintByTitleBlocks(
        string printerName,
        IEnumerable<long> sheets,
        string path,
        CancellationToken cancellationToken)
    {
        _logger.LogInformation("Вызов метода {methodName}", nameof(PrintByTitleBlocks));
        // The ids become the collector's candidate set, so only those elements that are title
        // blocks pass the category filter; ids of other elements drop out without error.
        ElementId[] sheetIds = sheets
            .Select(x => ElementIdUtils.NewElementId(x))
            .ToArray();
        using FilteredElementCollector titleBlocks = new FilteredElementCollector(_document, sheetIds)
            .OfCategory(BuiltInCategory.OST_TitleBlocks);

        // Cast throws for an element that is not a FamilyInstance, and OfType removes null
        // wrappers; the Cast, Select and OfType steps are lazy, so wrappers are built again on
        // each enumeration.
        IEnumerable<TitleBlockWrapper> titleBlockWrappers =
            titleBlocks.ToElements()
                .Cast<FamilyInstance>()
                .Select(TitleBlockWrapper.NewTitleBlock)
                .OfType<TitleBlockWrapper>();
            
        var handler = new PrintSheetResultsHandler();
        try
        {
            titleBlockWrappers.Count();

            const string clawPdf = "clawPDF";
            // Only the exact name clawPDF takes this path; it prints to the printers named
            // clawPDF-h and clawPDF-v instead of clawPDF itself.
            if (printerName == clawPdf)
            {
                _logger.LogInformation(clawPdf);

                // Key true means wider than tall: a 420 by 297 sheet goes to clawPDF-h, a 297 by
                // 420 sheet to clawPDF-v, and a square sheet to clawPDF-v.
                IEnumerable<IGrouping<bool, TitleBlockWrapper>> printerTitleBlocks = titleBlockWrappers.GroupBy(
                    x => x.Width > x.Height);
                foreach (IGrouping<bool, TitleBlockWrapper> printerTitleBlock in printerTitleBlocks)
                {
                    string printer = printerTitleBlock.Key ? clawPdf + "-h" : clawPdf + "-v";
                    // The print manager is set up again for each group because the print driver
                    // changes with the printer.
                    PrintManager groupPrintManager = PresetPrintManager(printer);

                    var groupSheetPrinter = new Core2(_defaultPrintFolder, new PrinterSettings { PrinterName = printer }, _document, _logger);
                    // An invalid printer only logs a warning; the sheets are still sent to it.
                    if (!groupSheetPrinter.IsValid())
                    {
                        _logger.LogWarning("Printer settings are invalid");
                    }
                    foreach (TitleBlockWrapper titleBlock in printerTitleBlock)
                    {
                        PrintSheetResult printResult = groupSheetPrinter.PrintSheet(titleBlock, path, groupPrintManager);

                        if (printResult.IsSuccess == true)
                        {
                            // The next sheet is only submitted after this file has settled; a
                            // TimeoutException after one minute is not caught here and leaves the
                            // method once the finally block has run.
                            WaitUntilPdfExistsAndIsStable(printResult.PrintedPath, TimeSpan.FromMinutes(1));
                        }

                        handler.HandlePrintResult(printResult, titleBlock);
                        // Cancellation is checked after each sheet, so the current sheet is
                        // finished and recorded first; the catch below then returns the partial
                        // results.
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }

                return handler;
            }

            // Any other printer gets a single print manager and a single Core2 for all sheets, and
            // no wait for output files.
            PrintManager printManager = PresetPrintManager(printerName);
            var sheetPrinter = new Core2(_defaultPrintFolder, new PrinterSettings { PrinterName = printerName }, _document, _logger);
            if (!sheetPrinter.IsValid())
            {
                _logger.LogWarning("Printer settings are invalid");
            }
            foreach (TitleBlockWrapper titleBlock in titleBlockWrappers)
            {
                PrintSheetResult printResult = sheetPrinter.PrintSheet(titleBlock, path, printManager);
                handler.HandlePrintResult(printResult, titleBlock);
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation is not rethrown; the handler holding the results so far is returned.
            _logger.LogInformation("Печать отменена.");
        }
        finally
        {
            // Runs on success, cancellation and errors alike, so the document's print range and
            // print settings are put back even when a sheet throws.
            PrintManager documentPrintManager = _document.PrintManager;
            documentPrintManager.PrintRange = _userPrintRange;
            documentPrintManager.Apply();
            // Removes every saved print setting whose name contains Core2's fixed temporary name.
            DeletePrinterSettingsAfterPrint(Core2.TemporaryPrintSettingName);
        }

        return handler;
    }

    /// <summary>
    /// Метод ожидает пока файл не допишется
    /// </summary>
    private void WaitUntilPdfExistsAndIsStable(string path, TimeSpan timeout)
    {
        // Polls every 250 ms. A new or zero length is only recorded; the file counts as done after
        // four more readings of the same non-zero length. Example: lengths 0, 800, 1200, 1200,
        // 1200, 1200, 1200 return on the last reading, and any change of length resets the count.
        var sw = Stopwatch.StartNew();
        long lastLen = -1;
        int stableCount = 0;

        while (sw.Elapsed < timeout)
        {
            if (File.Exists(path))
            {
                _logger.LogInformation("file exist! {path}", path);
                long len = new FileInfo(path).Length;

                if (len > 0 && len == lastLen)
                {
                    stableCount++;
                    if (stableCount >= 4)
                    {
                        _logger.LogInformation("file stable! {size}", len);
                        return;
                    }
                }
                else
                {
                    stableCount = 0;
                    lastLen = len;
                }
            }

            Thread.Sleep(250);
        }

        // Reached when the file never appears or never keeps one length for five readings within
        // the timeout.
        throw new TimeoutException("PDF was not completed: " + path);
    }

    /// <summary>
    /// Наш временный принтер удаляем после печати
    /// </summary>
    /// <param name="printSettingName"></param>
    private void DeletePrinterSettingsAfterPrint(string printSettingName)
    {
        var pm = _document.PrintManager;
        var setup = pm.PrintSetup;

        IEnumerable<PrintSetting> all;

        // 1) берем все объекты типа Autodesk.Revit.DB.PrintSetting (БД)
        using (var collector = new FilteredElementCollector(_document)
                   .OfClass(typeof(PrintSetting)))
        {
            // Substring match, so any setting whose name includes the temporary name is removed,
            // not only an exact one.
            all = collector.ToElements()
                .Where(element => element.Name.Contains(printSettingName))
                .Cast<PrintSetting>();
        }

        // 2) для каждого выбираем, активируем, удаляем
        var deletedNames = new HashSet<string>();
        foreach (PrintSetting element in all)
        {
            // A setting whose name was already handled is skipped, so each name is deleted at most
            // once.
            if (deletedNames.Contains(element.Name)) continue;
            deletedNames.Add(element.Name); // делаем попытку раньше
            // Перед удалением имени сделаем его текущим:
            setup.CurrentPrintSetting = element;

            // PrintSetup.Delete acts on the current setting, which is why the setting is made
            // current first.
            pm.PrintSetup.Delete();
        }
    }

    /// <summary>
    /// Инициализация принтера
    /// </summary>
    /// <param name="printerName">имя принтера</param>
    /// <returns></returns>
    private PrintManager PresetPrintManager(string printerName)
    {
        _logger.LogInformation("Вызов метода {methodName} для {printer}", nameof(PresetPrintManager), printerName);
        PrintManager pm = _document.PrintManager;
        // The edits below are made to InSession, which is made current before the driver change.
        pm.PrintSetup.CurrentPrintSetting = pm.PrintSetup.InSession;
        pm.SelectNewPrintDriver(printerName);
        // The manager is read again after the driver change, and that object is the one returned
        // to callers.
        pm = _document.PrintManager;
        pm.PrintRange = PrintRange.Current;
        PrintParameters printParams = pm.PrintSetup.InSession.PrintParameters;
        printParams.ZoomType = ZoomType.Zoom;
        // Full scale with user-defined margins; Core2 later fills in the margin values for each
        // title block.
        printParams.Zoom = 100;
        printParams.PaperPlacement = PaperPlacementType.Margins;
        printParams.MarginType = MarginType.UserDefined;
        // Commits these in-session parameters before any sheet is set up.
        pm.Apply();

        return pm;
    }
}
