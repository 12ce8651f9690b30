/*
 * Checks that PrintSheets.Print sends each chosen title block to a print queue, names the output
 * files, reports what happened and tidies up afterwards. The tests read the returned result: the
 * cancel flag, each sheet's success and path, and which sheets failed. They also read the printed
 * files, whose text begins with the queue name, view name and paper. TaskDialog.Answer is a static
 * hook that the tests replace to script how dialogs are answered. Dispose puts it back so a
 * scripted answer cannot leak into later tests.
 */
using System;
using System.Collections.Generic;
using PrinterSettings = System.Drawing.Printing.PrinterSettings;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ixvero.RevitPrinter.PrintModel;
using Ixvero.RevitPrinter.RevitApp;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Tests
{
    /// <summary>Prints through the CUPS queues clawPDF-h and clawPDF-v (see .ci/printers.sh).</summary>
    public class PrintingTests : TempFolderTest
    {
        public override void Dispose()
        {
            // Answer is static and shared by every test, so the default-button answer is restored
            // before base Dispose deletes the folder.
            TaskDialog.Answer = dialog => dialog.DefaultButton;
            base.Dispose();
        }

        /// <summary>
        /// Each call builds a new PrintSheets with a no-op logger, so repeated runs in a test share
        /// only the document and the folder.
        /// </summary>
        private static PrintSheets Printer(Document doc) => new PrintSheets(RevitModel.Context(doc), NullLogger<Core>.Instance);

        [Fact]
        public void PrintsEachOrientationOnItsQueueWithUniqueNamesAndCleansUp()
        {
            var doc = RevitModel.TwoSheets();
            // The range is set to Select here so the check near the end can show that Print leaves
            // the user's print range as it found it.
            doc.PrintManager.PrintRange = PrintRange.Select;

            // The second run prints into the same folder while the first run's files are still
            // there, so it must add " (2)" to stay unique.
            foreach (var suffix in new[] { "", " (2)" })
            {
                var result = Printer(doc).Print("clawPDF", Folder, new long[] { 1002, 1003 }, default);

                Assert.False(result.Canceled);
                var printed = result.PrintedSheets.ToList();
                Assert.Equal(new long[] { 1002, 1003 }, printed.Select(s => s.TitleBlockId));
                Assert.All(printed, s => Assert.True(s.IsSuccess));
                // Names follow "sheet number - title block id", so title block 1002 on A101 gives
                // "A101 - 1002.pdf" and then "A101 - 1002 (2).pdf".
                Assert.Equal(Path.Combine(Folder, $"A101 - 1002{suffix}.pdf"), printed[0].PrintedPath);
                Assert.Equal(Path.Combine(Folder, $"A102 - 1003{suffix}.pdf"), printed[1].PrintedPath);
                // Block 1002 is 420×297 mm, so it prints as A3 landscape on clawPDF-h. Block 1003
                // is 210×297 mm, so it prints as A4 portrait on clawPDF-v.
                Assert.StartsWith("clawPDF-h: План, A3 Landscape", File.ReadAllText(printed[0].PrintedPath));
                Assert.StartsWith("clawPDF-v: Разрез, A4 Portrait", File.ReadAllText(printed[1].PrintedPath));
            }

            // Without a folder the file is named in the working folder.
            var working = Environment.CurrentDirectory;
            // The current directory is process-wide, so the finally block restores it even when an
            // assertion fails.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Folder, "working")).FullName;
            try
            {
                // With an empty folder, PrintedPath is the bare relative file name, and the file
                // lands in the current directory.
                var bare = Printer(doc).Print("clawPDF", "", new long[] { 1003 }, default);
                Assert.Equal("A102 - 1003.pdf", Assert.Single(bare.PrintedSheets).PrintedPath);
                Assert.True(File.Exists(Path.Combine(Folder, "working", "A102 - 1003.pdf")));
            }
            finally
            {
                Environment.CurrentDirectory = working;
            }

            Assert.Equal(PrintRange.Select, doc.PrintManager.PrintRange);
            // No PrintSetting whose name contains the temporary name may survive the runs.
            Assert.DoesNotContain(new FilteredElementCollector(doc).OfClass(typeof(PrintSetting)), e => e.Name.Contains(Core2.TemporaryPrintSettingName));
        }

        [Fact]
        public void SheetWithoutPaperFailsAndACancelledDialogStopsTheRun()
        {
            // No paper fits the 123×456 mm title block 21, while 22 matches A4.
            var doc = new Document("Схемы.rvt");
            RevitModel.TitleBlock(doc, 21, new ViewSheet(doc, 11, "C1", "Схема", new string[0]), 123, 456);
            RevitModel.TitleBlock(doc, 22, new ViewSheet(doc, 12, "C2", "План", new string[0]), 210, 297);
            var shown = new List<TaskDialog>();

            // Each dialog is recorded and answered with its default button, so printing carries on
            // past the failure.
            TaskDialog.Answer = dialog => { shown.Add(dialog); return dialog.DefaultButton; };
            var goOn = Printer(doc).Print("clawPDF", Folder, new long[] { 21, 22 }, default);
            Assert.False(goOn.Canceled);
            Assert.Equal(new bool?[] { false, true }, goOn.PrintedSheets.Select(s => s.IsSuccess));
            Assert.Contains("Схема C1", goOn.FailedSheets);
            // The one dialog names the size that had no paper.
            Assert.Contains("шириной 123 и высотой 456", Assert.Single(shown).MainInstruction);

            // Cancelling the dialog for sheet 21 stops the run before 22. The folder then holds
            // only the PDF from the earlier run.
            TaskDialog.Answer = dialog => TaskDialogResult.Cancel;
            var stopped = Printer(doc).Print("clawPDF", Folder, new long[] { 21, 22 }, default);
            Assert.True(stopped.Canceled);
            Assert.Equal(21, Assert.Single(stopped.PrintedSheets).TitleBlockId);
            Assert.Single(Directory.GetFiles(Folder));
        }

        [Fact]
        public void PrintersAndPaperSizesComeFromTheOperatingSystem()
        {
            Assert.Contains("clawPDF-h", Core.Printers);
            Assert.Contains("clawPDF-v", Core.Printers);

            var doc = RevitModel.TwoSheets();
            doc.PrintManager.SelectNewPrintDriver("clawPDF-v");
            var settings = new PrinterSettings { PrinterName = "clawPDF-v" };
            // Swapped width and height still find A4, but a size that fits no paper gives null.
            Assert.Equal("A4", RevitPrintPaperSizeFinder.FindRevitPaperSize(doc, settings, 210, 297).Name);
            Assert.Equal("A4", RevitPrintPaperSizeFinder.FindRevitPaperSize(doc, settings, 297, 210).Name);
            Assert.Null(RevitPrintPaperSizeFinder.FindRevitPaperSize(doc, settings, 123, 456));
        }
    }
}
