/*
 * Tests print target handling. PrintTargetCatalog turns configured PDF targets and installed
 * printer names into targets, and PrintTargetConfigurationValidator rejects malformed
 * configurations. JsonPrintTargetConfigurationStore reads the configuration from a file under the
 * Folder given by TempFolderTest. PrintTargetSelectionPolicy chooses the effective target. Single
 * and Config build configurations in memory for these tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixvero.RevitPrinter.App;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.Ui.SheetSelect;
using Xunit;

namespace Tests
{
    public class PrintTargetTests : TempFolderTest
    {
        private static PdfPrintTargetConfiguration Single(string name, string printer)
            => new PdfPrintTargetConfiguration { Name = name, PrinterName = printer };

        private static PrintTargetConfiguration Config(params PdfPrintTargetConfiguration[] targets)
            => new PrintTargetConfiguration { PdfTargets = targets.ToList() };

        [Fact]
        public void CatalogSortsPdfTargetsAddsInstalledXpsLastAndMarksMissingPrinters()
        {
            // Two targets use one printer for both orientations, and "Архив" uses a different
            // printer for each. Installed names are matched regardless of case.
            var configuration = Config(
                Single("plans", "clawPDF"),
                new PdfPrintTargetConfiguration { Name = "Архив", PortraitPrinterName = "clawpdf-v", LandscapePrinterName = "wide" },
                Single("Details", "CLAWPDF"));

            var targets = PrintTargetCatalog.Create(configuration, new[] { "clawPDF", "clawPDF-v", "pilot xps" });

            // PDF targets are sorted with Latin names before Cyrillic and regardless of case, and
            // the installed XPS printer comes last.
            Assert.Equal(new[] { "Details", "plans", "Архив", "pilot xps" }, targets.Select(t => t.Name));
            // A match returns the installed spelling, so "CLAWPDF" in the configuration yields
            // "clawPDF".
            Assert.Equal("clawPDF", targets[0].GetPrinterName(true));
            Assert.True(targets[1].IsAvailable);
            // "Архив" is unavailable because its landscape printer "wide" is not installed.
            // MissingPrinterNames lists only that one, and GetPrinterName(false) gives the
            // installed portrait printer.
            Assert.False(targets[2].IsAvailable);
            Assert.Equal(new[] { "wide" }, targets[2].MissingPrinterNames);
            Assert.Equal("clawPDF-v", targets[2].GetPrinterName(false));
            Assert.Equal(PrintTargetFormat.Xps, targets[3].Format);
            // With no configuration and no XPS printer among the installed names, the catalog is
            // empty.
            Assert.Empty(PrintTargetCatalog.Create(new[] { "clawPDF" }));
        }

        [Fact]
        public void ValidatorRejectsBrokenConfigurations()
        {
            // The rejected cases are: a default configuration, a null entry, a blank name, two
            // names that differ only by case, and a blank single printer. Also rejected are a
            // single printer given together with an orientation printer, a portrait printer
            // without a landscape one, and an empty landscape printer.
            var broken = new[]
            {
                new PrintTargetConfiguration(),
                Config((PdfPrintTargetConfiguration)null),
                Config(Single(" ", "p")),
                Config(Single("Plans", "p"), Single("plans", "q")),
                Config(Single("a", " ")),
                Config(new PdfPrintTargetConfiguration { Name = "a", PrinterName = "p", PortraitPrinterName = "v" }),
                Config(new PdfPrintTargetConfiguration { Name = "a", PortraitPrinterName = "v" }),
                Config(new PdfPrintTargetConfiguration { Name = "a", PortraitPrinterName = "v", LandscapePrinterName = "" }),
            };

            foreach (var configuration in broken)
            {
                Assert.Throws<ArgumentException>(() => PrintTargetConfigurationValidator.Validate(configuration));
            }

            Assert.Throws<ArgumentNullException>(() => PrintTargetConfigurationValidator.Validate(null));
            // The catalog validates too, so a blank target name fails there as well.
            Assert.Throws<ArgumentException>(() => PrintTargetCatalog.Create(broken[2], new string[0]));
        }

        [Fact]
        public void JsonStoreLoadsTargetsAndNamesTheFileOnFailure()
        {
            var file = Path.Combine(Folder, "targets.json");
            // A missing file, even in a missing folder, loads as an empty target list, not as an
            // error.
            Assert.Empty(new JsonPrintTargetConfigurationStore(file).Load().PdfTargets);
            Assert.Empty(new JsonPrintTargetConfigurationStore(Path.Combine(Folder, "no", "t.json")).Load().PdfTargets);

            // Malformed JSON, the literal null and a target with a name but no printer all throw
            // an exception that carries the file path and names it in its message.
            foreach (var text in new[] { "{ not json", "null", "{\"PdfTargets\":[{\"Name\":\"a\"}]}" })
            {
                File.WriteAllText(file, text);
                var error = Assert.Throws<PrintTargetConfigurationException>(() => new JsonPrintTargetConfigurationStore(file).Load());
                Assert.Equal(file, error.ConfigurationPath);
                Assert.Contains(file, error.Message);
            }

            File.WriteAllText(file, "{\"PdfTargets\":[{\"Name\":\"Plans\",\"PortraitPrinterName\":\"clawPDF-v\",\"LandscapePrinterName\":\"clawPDF-h\"}]}");
            var target = Assert.Single(new JsonPrintTargetConfigurationStore(file).Load().PdfTargets);
            Assert.Equal("Plans", target.Name);
            Assert.Equal("clawPDF-h", target.LandscapePrinterName);
            // A target given by portrait and landscape printers keeps PrinterName null after
            // loading.
            Assert.Null(target.PrinterName);
        }

        [Fact]
        public void SelectionPrefersSavedThenFirstAvailableThenXps()
        {
            var targets = PrintTargetCatalog.Create(
                Config(Single("A", "missing"), Single("B", "p1"), Single("C", "p2")),
                new[] { "p1", "p2", "Pilot XPS" });
            var discovery = new PrintTargetDiscoveryResult(targets, PrintTargetConfigurationState.Valid);

            // The saved name matches regardless of case. PdfOptions lists all three targets,
            // including the unavailable "A", and the status message is empty.
            var saved = PrintTargetSelectionPolicy.Select(discovery, "c");
            Assert.Equal("C", saved.EffectivePrintTarget.Name);
            Assert.Equal(3, saved.PdfOptions.Count);
            Assert.Equal("", saved.StatusMessage);

            // When the saved target "A" is unavailable, the first available one, "B", is selected.
            Assert.Equal("B", PrintTargetSelectionPolicy.Select(discovery, "A").SelectedPdfOption.Target.Name);

            var xpsOnly = new PrintTargetDiscoveryResult(PrintTargetCatalog.Create(new[] { "Pilot XPS" }), PrintTargetConfigurationState.MissingOrEmpty);
            // With only XPS installed, no PDF option is selected. XPS becomes the effective target
            // and the status explains the fallback.
            var fallback = PrintTargetSelectionPolicy.Select(xpsOnly, "B");
            Assert.Null(fallback.SelectedPdfOption);
            Assert.Equal("Pilot XPS", fallback.EffectivePrintTarget.Name);
            Assert.Equal("PDF-принтеры не настроены. Будет использован Pilot XPS.", fallback.StatusMessage);

            // With no targets at all, HasSupportedPrintTarget is false and the status says no
            // supported printer was found.
            var none = PrintTargetSelectionPolicy.Select(new PrintTargetDiscoveryResult(new PrintTarget[0], PrintTargetConfigurationState.Invalid), null);
            Assert.False(none.HasSupportedPrintTarget);
            Assert.Equal("Поддерживаемый принтер не найден.", none.StatusMessage);
        }
    }
}
