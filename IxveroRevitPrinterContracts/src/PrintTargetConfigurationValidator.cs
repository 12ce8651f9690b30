/*
 * Checks a print target configuration and throws ArgumentException at the first problem found,
 * returning normally only when every entry passes. For each entry it checks, in order: the entry
 * is non-null, its name is non-blank, its name is unique ignoring case, and its printer queues
 * form exactly one of the two allowed shapes. An empty PdfTargets list passes.
 */
using System;
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public static class PrintTargetConfigurationValidator
    {
        public static void Validate(PrintTargetConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (configuration.PdfTargets == null)
            {
                throw new ArgumentException("PDF targets cannot be null.", nameof(configuration));
            }

            // Case-insensitive, so "Office PDF" and "office pdf" are rejected as duplicates.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var target in configuration.PdfTargets)
            {
                if (target == null)
                {
                    throw new ArgumentException("PDF target cannot be null.", nameof(configuration));
                }

                if (string.IsNullOrWhiteSpace(target.Name))
                {
                    throw new ArgumentException(
                        "PDF target name cannot be blank.",
                        nameof(configuration));
                }

                // Add returns false when an equal name was already seen, which triggers the error.
                if (!names.Add(target.Name))
                {
                    throw new ArgumentException(
                        "PDF target names must be unique.",
                        nameof(configuration));
                }

                ValidateShape(target);
            }
        }

        private static void ValidateShape(PdfPrintTargetConfiguration target)
        {
            // Presence is tested with null, not blankness. An empty or whitespace PrinterName
            // therefore still counts as the single form and is then rejected as blank below.
            var hasSingle = target.PrinterName != null;
            var hasPortrait = target.PortraitPrinterName != null;
            var hasLandscape = target.LandscapePrinterName != null;

            if (hasSingle)
            {
                // The single form must be non-blank and must not be combined with either paired
                // name. Setting PrinterName together with PortraitPrinterName fails here.
                if (string.IsNullOrWhiteSpace(target.PrinterName)
                    || hasPortrait
                    || hasLandscape)
                {
                    throw new ArgumentException(
                        "PDF target must use either a single queue or a paired queue.",
                        nameof(target));
                }

                return;
            }

            // Without a single queue, both paired names must be present and non-blank. Giving only
            // a portrait name, or none at all, fails.
            if (!hasPortrait
                || !hasLandscape
                || string.IsNullOrWhiteSpace(target.PortraitPrinterName)
                || string.IsNullOrWhiteSpace(target.LandscapePrinterName))
            {
                throw new ArgumentException(
                    "PDF target must have both paired queue names.",
                    nameof(target));
            }
        }
    }
}
