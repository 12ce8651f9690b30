/*
 * Outcome of one sheet print: success flag, message, target file path and title block id.
 */
#nullable enable
namespace Ixvero.RevitPrinter.PrintModel;

public class PrintSheetResult
{
    public string? Message { get; set; }
    public string? PrintedPath { get; set; }
    public bool? IsSuccess { get; set; }

    public long TitleBlockId { get; set; }
}
