/*
 * Tests the add-in code that reads and writes project data. SheetsParser turns title blocks into a
 * project with parameters and folders. ExportDwg writes DWG files for sheets that were already
 * printed. JsonUserSettingsStore keeps the user's settings in a JSON file. TitleBlockWrapper
 * measures a title block in millimetres and gives its print margins. Each test builds its model
 * through RevitModel and writes only inside its own temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using Ixvero.RevitPrinter.App;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.PrintModel;
using Ixvero.RevitPrinter.RevitApp;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Tests
{
    public class RevitAddInTests : TempFolderTest
    {
        [Fact]
        public void ParseTitleBlocksGivesOneEntryPerTitleBlockWithFoldersAndParameters()
        {
            // There is one entry per title block, not per sheet: 1001 and 1002 both sit on A101,
            // so there are three entries.
            var project = new SheetsParser(RevitModel.TwoSheets()).ParseTitleBlocks();

            Assert.Equal(@"C:\Проекты\Дом.rvt", project.FilePath);
            // ProjectInfo holds a null "Стадия" before "П", and the non-null value is the one
            // expected.
            Assert.Equal("П", project.Parameters["Стадия"]);
            Assert.Equal("Д-1", project.Parameters["Шифр"]);
            Assert.Equal(new long[] { 1001, 1002, 1003 }, project.Sheets.Select(s => s.TitleBlockId));
            // Folders are the sheet's folders followed by "number - name".
            Assert.Equal(new[] { "АР", "Этап 1", "A101 - План" }, project.Sheets[1].Folders);
            Assert.Equal(new[] { "АР", "A102 - Разрез" }, project.Sheets[2].Folders);
            Assert.Equal("A101", project.Sheets[0].SheetNumber);
            Assert.Same(project, project.Sheets[0].Project);
            Assert.Equal("Иванов", project.Sheets[1].SheetParameters["Разработал"]);
            // The integer parameter 2 reads back as the string "2", and only block 1001 carries
            // it.
            Assert.Equal("2", project.Sheets[0].TitleBlockParameters["Изм."]);
            Assert.False(project.Sheets[1].TitleBlockParameters.ContainsKey("Изм."));
        }

        [Fact]
        public void ExportDwgSharesOneFilePerSheetWithDefaultAndPredefinedSetups()
        {
            // A null setup means the default export; "Стадарт" is a setup name registered in the
            // model by TwoSheets.
            foreach (var setup in new[] { null, "Стандарт" })
            {
                var doc = RevitModel.TwoSheets("Стандарт");
                var project = new SheetsParser(doc).ParseTitleBlocks();
                // Every title block is passed as a successful print whose file name is its id plus
                // ".pdf".
                var printed = project.Sheets.Select(s => new PrintedSheet("", s.TitleBlockId + ".pdf", true, s.TitleBlockId));
                var folder = Path.Combine(Folder, setup ?? "default");
                Directory.CreateDirectory(folder);

                new ExportDwg(RevitModel.Context(doc), NullLogger<ExportDwg>.Instance).Export(project, printed, folder, setup, default);

                var paths = project.Sheets.Select(s => s.DwgPath).ToList();
                Assert.All(paths, p => Assert.True(File.Exists(p)));
                // Blocks 1001 and 1002 share sheet A101, so they share one DWG. Sheet A102 goes
                // into another directory, which gives two files in total.
                Assert.Equal(paths[0], paths[1]);
                Assert.NotEqual(Path.GetDirectoryName(paths[0]), Path.GetDirectoryName(paths[2]));
                Assert.Equal(2, Directory.GetFiles(folder, "*.dwg", SearchOption.AllDirectories).Length);
                // The written file records the setup used, or "<по умолчанию>" when none is given.
                Assert.Contains("setup: " + (setup ?? "<по умолчанию>"), File.ReadAllText(paths[2]));
            }
        }

        [Fact]
        public void UserSettingsRoundTripAndCorruptFileGivesDefaults()
        {
            var file = Path.Combine(Folder, "settings", "user-settings.json");
            var store = new JsonUserSettingsStore(file);
            // The settings subfolder does not exist yet, so loading returns defaults with an empty
            // ExportOption.
            Assert.Equal("", store.Load().ExportOption);

            store.Save(new UserSettings { ExportOption = "Экспорт АР" });
            Assert.Equal("Экспорт АР", new JsonUserSettingsStore(file).Load().ExportOption);
            Assert.Contains("Экспорт АР", File.ReadAllText(file));

            // Truncated JSON loads as defaults instead of throwing.
            File.WriteAllText(file, "{ \"ExportOption\": ");
            Assert.Equal("", store.Load().ExportOption);
        }

        [Fact]
        public void TitleBlockSizeIsInMillimetresAndMarginsAreFromTheSheetsLowerLeftCorner()
        {
            var doc = RevitModel.TwoSheets();
            // Block 1002 is the 420×297 mm title block placed at 1 ft right and 0.5 ft up.
            var wide = TitleBlockWrapper.NewTitleBlock((Autodesk.Revit.DB.FamilyInstance)doc.GetElement(new Autodesk.Revit.DB.ElementId(1002L)));

            Assert.Equal(420, wide.Width, 6);
            Assert.Equal(297, wide.Height, 6);
            Assert.Equal("A101", wide.SheetNumber);

            var origin = wide.GetPrintOriginPoint();
            Assert.Equal(0, origin.X);
            Assert.Equal(0, origin.Y);
            var margins = wide.GetPrintMarginByBottomLeft(origin);
            Assert.Equal(-12, margins.X, 6);
            Assert.Equal(-6, margins.Y, 6);
        }
    }
}
