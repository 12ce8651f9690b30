/*
 * Every printed sheet's result is tagged with its title block id and kept in order, and each
 * failure also adds a line to a shared failure message. Unless the user has turned dialogs off, a
 * failure shows a warning dialog that asks whether to continue. Choosing to stop sets
 * OperationCanceled and throws OperationCanceledException, which ends the caller's loop with the
 * results gathered so far.
 */
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.UI;
using System;

namespace Ixvero.RevitPrinter.PrintModel;

public class PrintSheetResultsHandler
{
    /// <summary>
    /// Collects one line per failed sheet, name then sheet number, after a fixed heading.
    /// </summary>
    private readonly StringBuilder _failedSheets =
        new("Неудалось создать следующие листы\r\n");

    private readonly List<PrintSheetResult> _printSheetResults = new();
    public bool DialogsCanceled { get; private set; }
    public string FailedSheetsMessage => _failedSheets.ToString();
    /// <summary>
    /// ToArray returns a copy, so callers cannot change the stored list.
    /// </summary>
    public IEnumerable<PrintSheetResult> PrintSheetResults => _printSheetResults.ToArray();

    public bool OperationCanceled { get; private set; }

    private const string PrintFailedString = "Неудача.";

    internal void HandlePrintResult(PrintSheetResult printSheetResult, TitleBlockWrapper titleBlock)
    {
        // The id is written onto the result itself, so each stored result can be traced back to
        // its title block.
        printSheetResult.TitleBlockId = titleBlock.Id;
        _printSheetResults.Add(printSheetResult);

        // The comparison with true means that a null IsSuccess also counts as a failure and gets
        // reported.
        if (printSheetResult.IsSuccess == true)
        {
            return;
        }

        _failedSheets.Append(titleBlock.Name)
            .Append(' ')
            .AppendLine(titleBlock.SheetNumber);

        // Once the user ticks "do not show again", failures are only recorded, never asked about.
        if (DialogsCanceled)
        {
            return;
        }

        string mainInstruction = PrintFailedString;
        // A missing-size result carries the rounded width and height, so the message can name the
        // paper format that needs to be created.
        if (printSheetResult is PrintSheetNoSizeResult noSizeResult)
        {
            mainInstruction =
                $"Для листа шириной {noSizeResult.Width} и высотой {noSizeResult.Height} нет нужного формата в принтере. " +
                "Создайте нужный формат с названием \"(ШxД)\" или \"(ДxШ)\" и попробуйте еще раз.";
        }

        using var td = new TaskDialog("Нет формата");
        {
            td.MainInstruction = mainInstruction;
            td.AllowCancellation = true;

            td.ExtraCheckBoxText = "Больше не показывать";
            td.MainContent = "Продолжить печать других листов?";
            td.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.Cancel;
            td.DefaultButton = TaskDialogResult.Yes;
            td.MainIcon = TaskDialogIcon.TaskDialogIconWarning;

            TaskDialogResult taskDialogResult = td.Show();
            if (td.WasExtraCheckBoxChecked())
            {
                DialogsCanceled = true;
            }

            // With AllowCancellation set, closing the dialog also returns Cancel, which stops
            // printing.
            if (taskDialogResult == TaskDialogResult.No || taskDialogResult == TaskDialogResult.Cancel)
            {
                OperationCanceled = true;
                // Thrown to stop the print loop; Core catches it and returns the results gathered
                // so far.
                throw new OperationCanceledException("Печать листов отменена.");
            }
        }
    }
}
