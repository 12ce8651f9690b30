/*
 * Wraps a parsed sheet with a checked flag for a selection list; its text reads sheet number,
 * colon and sheet name.
 */
using Ixvero.RevitPrinter.Contracts;

namespace Ixvero.RevitPrinter.Ui.PrintSheet;

internal class RevitSheetRow
{
    internal RevitSheetRow(SheetParseResponse sheet)
    {
        Sheet = sheet;
    }

    internal bool IsChecked { get; set; }

    internal SheetParseResponse Sheet { get; set; }

    public override string ToString()
    {
        return Sheet.SheetNumber + ": " + Sheet.SheetName;
    }
}
