/*
 * Sets up and submits the print of one sheet at a time for a single named printer. PrintSheet has
 * SetupPrintForTitleBlock pick a Revit paper size that matches the rounded title block size and
 * set orientation, margins and output file on the in-session parameters. It then applies them,
 * saves them under a fixed temporary setting name and submits the sheet. When a folder is given,
 * the file that appears there after the job is moved to the built name. If no paper size matches,
 * the job ends early with a PrintSheetNoSizeResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Microsoft.Extensions.Logging;
using PaperSize = Autodesk.Revit.DB.PaperSize;

namespace Ixvero.RevitPrinter.PrintModel;

/// <summary>
/// Holds no state beyond its constructor arguments, so one instance serves a whole group of sheets.
/// </summary>
internal class Core2
{
    /// <summary>
    /// Fixed name under which each configured setup is saved; Core deletes the settings whose names
    /// contain it after printing.
    /// </summary>
    internal const string TemporaryPrintSettingName = "8547A706-0B08-4B51-BA9E-7BACC89D958A";

    private readonly string defaultPrintFolder;
    private readonly PrinterSettings printerSettings;
    private readonly Document doc;
    private readonly ILogger logger;

    internal Core2(string defaultPrintFolder, PrinterSettings printerSettings, Document doc, ILogger logger)
    {
        this.defaultPrintFolder = defaultPrintFolder;
        this.printerSettings = printerSettings;
        this.doc = doc;
        this.logger = logger;
    }

    public bool IsValid()
    {
        // True when the PrinterName given in the constructor names a valid printer.
        return printerSettings.IsValid;
    }

    /// <summary>
    /// Matches like GetPaperSize, but isReversed reports whether only the swapped width and height
    /// matched; SetupPrintForTitleBlock uses that flag to choose landscape.
    /// </summary>
    private PaperSize? GetPaperSizeOld(double w, double h, out bool isReversed)
    {
        isReversed = false;
        IEnumerable<System.Drawing.Printing.PaperSize> winPaperSizes =
            printerSettings.PaperSizes.Cast<System.Drawing.Printing.PaperSize>();

        logger.LogInformation("win paper sizes {PaperSizes}", winPaperSizes.Select(x => x.PaperName));

        // Windows sizes are in hundredths of an inch, rounded to whole millimetres and compared
        // exactly: 827 by 1169 becomes 210 by 297, so a 210 by 297 title block matches.
        System.Drawing.Printing.PaperSize? winPaperSize =
            winPaperSizes.FirstOrDefault(x => HundredthsOfInchToMm(x.Width) == w && HundredthsOfInchToMm(x.Height) == h);
        if (winPaperSize == null)
        {
            isReversed = true;
            winPaperSize = winPaperSizes.FirstOrDefault(x => HundredthsOfInchToMm(x.Width) == h && HundredthsOfInchToMm(x.Height) == w);
        }

        if (winPaperSize == null)
        {
            return null;
        }

        IEnumerable<PaperSize> revitPaperSizes =
            doc.PrintManager.PaperSizes.Cast<PaperSize>();
        logger.LogInformation("revit paper sizes {PaperSizes}",
            revitPaperSizes.Select(x => x.Name));

        // The Revit size must carry exactly the Windows paper name; otherwise the result is null.
        return revitPaperSizes
            .FirstOrDefault(x => x.Name == winPaperSize.PaperName);
    }


    private PaperSize? GetPaperSize(double w, double h)
    {
        IEnumerable<System.Drawing.Printing.PaperSize> winPaperSizes =
            printerSettings.PaperSizes.Cast<System.Drawing.Printing.PaperSize>();
        logger.LogInformation("win paper sizes {PaperSizes}", winPaperSizes.Select(x => x.PaperName));
        // Tries width by height first, then the swapped pair, so portrait and landscape title
        // blocks find the same paper.
        System.Drawing.Printing.PaperSize? winPaperSize =
            winPaperSizes.FirstOrDefault(x => HundredthsOfInchToMm(x.Width) == w && HundredthsOfInchToMm(x.Height) == h)
            ?? winPaperSizes.FirstOrDefault(x => HundredthsOfInchToMm(x.Width) == h && HundredthsOfInchToMm(x.Height) == w);
        
        if (winPaperSize == null)
        {
            return null;
        }
        
        IEnumerable<PaperSize> revitPaperSizes = doc.PrintManager.PaperSizes.Cast<PaperSize>();
        logger.LogInformation("revit paper sizes {PaperSizes}", revitPaperSizes.Select(x => x.Name));
        // Null when no Revit paper size has exactly the Windows paper name.
        return revitPaperSizes
            .FirstOrDefault(x => x.Name == winPaperSize.PaperName);
    }

    internal PrintSheetResult PrintSheet(TitleBlockWrapper titleBlock, string folderPath, PrintManager printManager)
    {
        PrintSheetResult printResult = SetupPrintForTitleBlock(titleBlock, folderPath, printManager);
        printManager.Apply();

        // A result fresh from setup has IsSuccess null, which is not false, so only the no-size
        // result stops here.
        if (printResult.IsSuccess == false)
        {
            return printResult; // иначе исключение
        }

        // Сохраняем в памяти наш временный принтер
        TrySaveSettings(printManager);
        
        if (!string.IsNullOrEmpty(folderPath))
        {
            // Snapshot of the folder before the job; the first file not in it afterwards is taken
            // as this job's output. If no new file shows up, the job still counts as a success.
            string[] filesWithoutNewOne = Directory.GetFiles(folderPath);
            bool hasPrinted = printManager.SubmitPrint(titleBlock.ViewSheet);
            if (hasPrinted)
            {
                string? newFile = Directory
                    .GetFiles(folderPath)
                    .Except(filesWithoutNewOne)
                    .FirstOrDefault();
                if (newFile is not null)
                {
                    File.Move(newFile, printResult.PrintedPath);
                }
                printResult.IsSuccess = true;
            }
            else
            {
                printResult.IsSuccess = false;
                printResult.Message = $"Печать неудалась:\r\n{titleBlock.Id}";
            }
        }
        else
        {
            // Without a folder, PrintToFileName is a bare relative name, and success rests only on
            // what SubmitPrint returns.
            bool hasPrinted = printManager.SubmitPrint(titleBlock.ViewSheet);
            if (hasPrinted)
            {
                printResult.IsSuccess = true;
            }
            else
            {
                printResult.IsSuccess = false;
                printResult.Message = $"Печать неудалась:\r\n{titleBlock.Id}";
            }
        }

        return printResult;
    }


    /// <summary>
    /// Конфигурация принтера для экземпляра основной надписи
    /// </summary>
    /// <param name="revitTitleBlock">Основная надпись</param>
    /// <param name="path">Путь где лежит основная надпись</param>
    /// <param name="printManager">экземпляр принтера</param>
    private PrintSheetResult SetupPrintForTitleBlock(TitleBlockWrapper revitTitleBlock, string path,
        PrintManager printManager)
    {
        // Sizes are rounded to whole units before matching: 420.4 by 296.6 becomes 420 by 297.
        var w = Math.Round(revitTitleBlock.Width);
        var h = Math.Round(revitTitleBlock.Height);

        PaperSize? revitPaperSize;
        bool basedIsLandscape = false;
        // Only the printer named exactly Pilot XPS uses the older matcher and takes its
        // orientation from whether the match needed swapping.
        if (printerSettings.PrinterName == "Pilot XPS")
        {
            revitPaperSize = GetPaperSizeOld(w, h, out basedIsLandscape);
        }
        else
        {
            revitPaperSize = GetPaperSize(w, h);
        }
        
        if (revitPaperSize is null)
        {
            // Returned with IsSuccess false, so PrintSheet stops before saving settings or
            // printing.
            return new PrintSheetNoSizeResult {Message = "no size was found", IsSuccess = false, Width = w, Height = h};
        }

        logger.LogInformation("selected sheet size: {SheetSize}", revitPaperSize.Name);

        PrintParameters printParams = printManager.PrintSetup.InSession.PrintParameters;
        printParams.PaperSize = revitPaperSize;
        if (printerSettings.PrinterName == "Pilot XPS")
        {
            printParams.PageOrientation = basedIsLandscape
                ? PageOrientationType.Landscape
                : PageOrientationType.Portrait;
        }
        else
        {
            // Wider than tall gives landscape; a square sheet gives portrait.
            printParams.PageOrientation = w > h
                ? PageOrientationType.Landscape
                : PageOrientationType.Portrait;
        }

        XYZ printOriginBottomLeft = revitTitleBlock.GetPrintOriginPoint();

        // The margins are derived from the title block's bottom-left print origin; both come from
        // the wrapper.
        XYZ margins = revitTitleBlock.GetPrintMarginByBottomLeft(printOriginBottomLeft);
        printParams.UserDefinedMarginX = margins.X;
        printParams.UserDefinedMarginY = margins.Y;

        var printResult = new PrintSheetResult();

        logger.LogInformation("is printer virtual {IsVirtual}", printManager.IsVirtual);
        // Output goes to a file for every printer.
        printManager.PrintToFile = true;
        string file = BuildFileName(revitTitleBlock, path, printManager);
        printManager.PrintToFileName = file;
        printResult.PrintedPath = file;
        return printResult;
    }

    /// <summary>
    /// Данные для наименования файла
    /// </summary>
    /// <param name="revitTitleBlock"></param>
    /// <param name="path"></param>
    /// <param name="pm"></param>
    /// <returns></returns>
    private string BuildFileName(TitleBlockWrapper revitTitleBlock, string path, PrintManager pm)
    {
        string fileExtension = GetFileExtensionByVirtualPrinter(pm);
        // Base name is sheet number and element id, such as A-101 - 123456.
        string fileName = $"{revitTitleBlock.SheetNumber} - {revitTitleBlock.Id}";
        // Each invalid character becomes an underscore, so A/101 gives A_101.
        fileName = ReplaceInvalidChars(fileName);
        string filePathWithoutExt = fileName;

        // Without a folder there is nothing to list, and the name stays relative.
        string[] filesInDir = string.IsNullOrEmpty(path)
            ? new string[0]
            : Directory.GetFiles(path, fileName + "*", SearchOption.TopDirectoryOnly);

        IEnumerable<string> fileNames = filesInDir
            .Select(Path.GetFileName);

        int dupeCount = filesInDir.Length;

        // Tries the base name, then (2), (3) and so on, stopping at the first free name; the loop
        // runs at most once per matching file. Example: with X.pdf and X (2).pdf present the count
        // is 2 and the result is X (3).pdf.
        for (var i = 0; i < dupeCount; i++)
        {
            if (!fileNames
                    .Contains(filePathWithoutExt + "." + fileExtension))
            {
                break;
            }

            filePathWithoutExt = $"{fileName} ({i + 2})"; // note: no I++, we want to start at 2
        }

        string pathWithFileExtension = filePathWithoutExt + "." + fileExtension;
        // With no folder, the result is the file name alone.
        string fullFilePath = Path.Combine(path ?? "", pathWithFileExtension);
        return fullFilePath;
    }

    /// <summary>
    /// определяем тип файла
    /// </summary>
    /// <param name="pm"></param>
    /// <returns></returns>
    private string GetFileExtensionByVirtualPrinter(PrintManager pm)
    {
        // A printer name containing xps in any case gives .xps; every other printer gives .pdf.
        if (Contains(pm.PrinterName, "xps"))
        {
            return "xps";
        }

        return "pdf";
    }

    private static bool Contains(string source, string value)
    {
        // Case-insensitive search under the current UI culture.
        CompareInfo compareInfo = CultureInfo.CurrentUICulture.CompareInfo;
        return compareInfo.IndexOf(source, value, CompareOptions.IgnoreCase) >= 0;
    }

    /// <summary>
    /// убираем запрещенные символы из имени
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    private string ReplaceInvalidChars(string filename)
    {
        return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
    }

    private void TrySaveSettings(PrintManager pm)
    {
        // Only the name-in-use failure, recognised by its exact message, is ignored, which keeps
        // the setting saved earlier under this name; any other error reaches PrintSheet's caller.
        try
        {
            // Сохранение НАШЕГО временного принтера
            pm.PrintSetup.SaveAs(TemporaryPrintSettingName);
        }
        catch (Autodesk.Revit.Exceptions.InvalidOperationException e) when (e.Message ==
                                                  "Save of the print setup was unsuccessful; this may be because the name is already in use.")
        {
        }
    }

    internal static double HundredthsOfInchToMm(int x)
    {
        // One hundredth of an inch is 0.254 mm; the result is rounded to whole millimetres, so
        // 1169 gives 297.
        return Math.Round(x * 0.254);
    }
}
