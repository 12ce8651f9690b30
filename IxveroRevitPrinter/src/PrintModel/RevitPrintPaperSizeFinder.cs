/*
 * Finds the Revit paper size for a sheet size given in millimetres, in two steps. First it picks a
 * Windows paper of the given printer that matches within a tolerance, in either orientation. Then
 * it looks for a Revit paper size in the document whose name matches that paper's name. An exact
 * normalised name is tried before a containment test in either direction. Null comes back when
 * either step finds nothing.
 */
using System;
using System.Drawing.Printing;
using Autodesk.Revit.DB;
using PaperSize = Autodesk.Revit.DB.PaperSize;

namespace Ixvero.RevitPrinter.PrintModel;

public static class RevitPrintPaperSizeFinder
{
    public static PaperSize FindRevitPaperSize(
        Document doc,
        PrinterSettings printerSettings,
        double widthMm,
        double heightMm,
        double toleranceMm = 1.0)
    {
        var winSize = FindWindowsPaperSize(printerSettings, widthMm, heightMm, toleranceMm);
        if (winSize == null)
            return null; // или ошибка

        var pm = doc.PrintManager;
        var sizes = pm.PaperSizes;                    // список Revit PaperSize

        // 1) Прямое совпадение по имени (без учёта регистра и пробелов по краям)
        foreach (PaperSize ps in sizes)
        {
            if (string.Equals(Normalize(ps.Name), Normalize(winSize.PaperName), StringComparison.OrdinalIgnoreCase))
                return ps;
        }

        // 2) Резервный вариант: частичное вхождение имени
        foreach (PaperSize ps in sizes)
        {
            var rn = Normalize(ps.Name);
            // Fallback when no exact name fits: either name containing the other, such as a4
            // inside isoa4; the first Revit size in list order wins.
            if (rn.Contains(Normalize(winSize.PaperName)) || Normalize(winSize.PaperName).Contains(rn))
                return ps;
        }

        return null;
    }

    private static System.Drawing.Printing.PaperSize FindWindowsPaperSize(
        PrinterSettings settings,
        double widthMm,
        double heightMm,
        double toleranceMm)
    {
        // Sizes convert to hundredths of an inch, so 210 by 297 mm becomes 827 by 1169.
        int w = MmToHundredthsOfInch(widthMm);
        int h = MmToHundredthsOfInch(heightMm);
        // The tolerance converts as well: the default 1 mm becomes 4 (3.94 rounded).
        int tol = MmToHundredthsOfInch(toleranceMm);

        foreach (System.Drawing.Printing.PaperSize ps in settings.PaperSizes)
        {
            // Сравнение в единицах 1/100 дюйма, как хранит Windows.
            bool match =
                (Math.Abs(ps.Width - w) <= tol && Math.Abs(ps.Height - h) <= tol) ||
                (Math.Abs(ps.Width - h) <= tol && Math.Abs(ps.Height - w) <= tol);

            if (match)
                return ps;
        }

        return null;
    }

    private static int MmToHundredthsOfInch(double mm)
    {
        return (int)Math.Round((mm / 25.4) * 100.0); // 1 дюйм = 25.4 мм
    }

    /// <summary>
    /// Null becomes empty and every space is removed, so A 4 and a4 compare equal.
    /// </summary>
    private static string Normalize(string s) =>
        (s ?? string.Empty).Trim().Replace(" ", "").ToLowerInvariant();
}
