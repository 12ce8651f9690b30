/*
 * Describes one selectable print target as an immutable value. It holds a display name, an output
 * format, the printer queue for each page orientation, and the configured queue names that were
 * not found among installed printers. The constructor rejects blank names. The missing-name list
 * decides whether the target is usable.
 */
using System;
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public sealed class PrintTarget
    {
        public PrintTarget(
            string name,
            PrintTargetFormat format,
            string portraitPrinterName,
            string landscapePrinterName,
            IEnumerable<string>? missingPrinterNames = null)
        {
            Name = RequireValue(name, nameof(name));
            Format = format;
            PortraitPrinterName = RequireValue(portraitPrinterName, nameof(portraitPrinterName));
            LandscapePrinterName = RequireValue(landscapePrinterName, nameof(landscapePrinterName));
            // The supplied names are copied into a new list, so later changes to the caller's
            // sequence do not affect this target. A null argument yields an empty list, which
            // means the target is available.
            MissingPrinterNames = missingPrinterNames == null
                ? Array.Empty<string>()
                : new List<string>(missingPrinterNames).AsReadOnly();
        }

        public string Name { get; }
        public PrintTargetFormat Format { get; }
        public string PortraitPrinterName { get; }
        public string LandscapePrinterName { get; }
        public IReadOnlyList<string> MissingPrinterNames { get; }
        /// <summary>
        /// True only when every configured queue was found installed.
        /// </summary>
        public bool IsAvailable => MissingPrinterNames.Count == 0;

        /// <summary>
        /// For single-queue targets both orientations hold the same name, so either argument
        /// returns that queue.
        /// </summary>
        public string GetPrinterName(bool isLandscape)
            => isLandscape ? LandscapePrinterName : PortraitPrinterName;

        private static string RequireValue(string value, string parameterName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value cannot be blank.", parameterName);
            }

            return value;
        }
    }
}
