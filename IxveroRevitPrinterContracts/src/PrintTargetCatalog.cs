/*
 * Builds the ordered list of print targets from a configuration and the names of installed
 * printers. The configuration is validated first. Each PDF entry is then turned into a
 * PrintTarget, with its queue names matched case-insensitively against the installed set. The PDF
 * targets are sorted by name. If a printer named "Pilot XPS" is installed, one XPS target using
 * that queue for both orientations is appended last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvero.RevitPrinter.Contracts
{
    public static class PrintTargetCatalog
    {
        private const string PilotXpsPrinterName = "Pilot XPS";

        public static IReadOnlyList<PrintTarget> Create(
            PrintTargetConfiguration configuration,
            IEnumerable<string> installedPrinterNames)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (installedPrinterNames == null)
            {
                throw new ArgumentNullException(nameof(installedPrinterNames));
            }

            // Throws on any malformed entry before targets are built. This guarantees that each
            // entry has either a non-blank single queue or two non-blank paired queues, which
            // CreatePdfTarget relies on.
            PrintTargetConfigurationValidator.Validate(configuration);

            var pdfTargets = configuration.PdfTargets;
            // Case-insensitive lookup lets "pdf queue" in the configuration match an installed
            // "PDF Queue".
            var installedNames = installedPrinterNames.ToHashSet(StringComparer.OrdinalIgnoreCase);
            var targets = new List<PrintTarget>();

            foreach (var configuredTarget in pdfTargets)
            {
                targets.Add(CreatePdfTarget(configuredTarget, installedNames));
            }

            // Target names are unique ignoring case after validation, so no two PDF targets
            // compare equal here.
            targets.Sort((left, right) =>
                StringComparer.OrdinalIgnoreCase.Compare(left.Name, right.Name));

            // The XPS target is added after sorting, so it stays at the end of the list.
            // TryGetValue returns the installed spelling of the name, not the constant.
            if (installedNames.TryGetValue(PilotXpsPrinterName, out var xpsPrinterName))
            {
                targets.Add(new PrintTarget(
                    xpsPrinterName,
                    PrintTargetFormat.Xps,
                    xpsPrinterName,
                    xpsPrinterName));
            }

            return targets;
        }

        /// <summary>
        /// With an empty PDF list, the result is either empty or just the Pilot XPS target when
        /// that printer is installed.
        /// </summary>
        public static IReadOnlyList<PrintTarget> Create(IEnumerable<string> installedPrinterNames)
            => Create(
                new PrintTargetConfiguration
                {
                    PdfTargets = new List<PdfPrintTargetConfiguration>()
                },
                installedPrinterNames);

        /// <summary>
        /// A non-null PrinterName selects the single-queue form. Otherwise the paired names are
        /// used, and validation has already ensured they are both non-null.
        /// </summary>
        private static PrintTarget CreatePdfTarget(
            PdfPrintTargetConfiguration configuredTarget,
            HashSet<string> installedNames)
        {
            if (configuredTarget.PrinterName != null)
            {
                var resolvedPrinterName = ResolvePrinterName(
                    configuredTarget.PrinterName,
                    installedNames,
                    out var isMissing);

                // A missing queue is still kept as the target's printer name. It is also reported
                // by its configured spelling, so the target exists but IsAvailable is false.
                return new PrintTarget(
                    configuredTarget.Name,
                    PrintTargetFormat.Pdf,
                    resolvedPrinterName,
                    resolvedPrinterName,
                    isMissing ? new[] { configuredTarget.PrinterName } : Array.Empty<string>());
            }

            var portraitPrinterName = ResolvePrinterName(
                configuredTarget.PortraitPrinterName!,
                installedNames,
                out var isPortraitMissing);

            var landscapePrinterName = ResolvePrinterName(
                configuredTarget.LandscapePrinterName!,
                installedNames,
                out var isLandscapeMissing);

            // Holds zero, one or two names, one for each orientation whose queue was not found.
            var missingPrinterNames = new List<string>();
            if (isPortraitMissing)
            {
                missingPrinterNames.Add(configuredTarget.PortraitPrinterName!);
            }

            if (isLandscapeMissing)
            {
                missingPrinterNames.Add(configuredTarget.LandscapePrinterName!);
            }

            return new PrintTarget(
                configuredTarget.Name,
                PrintTargetFormat.Pdf,
                portraitPrinterName,
                landscapePrinterName,
                missingPrinterNames);
        }

        /// <summary>
        /// Returns the installed spelling when the name matches an installed printer ignoring case,
        /// with isMissing false. Otherwise it returns the configured name unchanged, with isMissing
        /// true. For example, configured "office pdf" with installed "Office PDF" returns "Office
        /// PDF".
        /// </summary>
        private static string ResolvePrinterName(
            string configuredPrinterName,
            HashSet<string> installedNames,
            out bool isMissing)
        {
            if (installedNames.TryGetValue(configuredPrinterName, out var installedPrinterName))
            {
                isMissing = false;
                return installedPrinterName;
            }

            isMissing = true;
            return configuredPrinterName;
        }
    }
}
