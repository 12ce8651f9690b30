/*
 * Chooses a print target from discovery results. Every PDF target becomes a display option, and
 * one available PDF option is preselected. The first available XPS target is kept as a fallback.
 * Whether each was found feeds GetStatusMessage, and everything is packaged into a
 * PrintTargetSelectionResult.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ixvero.RevitPrinter.Contracts;

namespace Ixvero.RevitPrinter.Ui.SheetSelect
{
    public static class PrintTargetSelectionPolicy
    {
        public static PrintTargetSelectionResult Select(
            PrintTargetDiscoveryResult discoveryResult,
            string savedPdfTargetName)
        {
            if (discoveryResult == null)
                throw new ArgumentNullException("discoveryResult");

            // Unavailable PDF targets are listed too, so they can be shown with their missing
            // printers. ToList is needed because ReadOnlyCollection wraps an IList.
            var pdfOptions = new ReadOnlyCollection<PdfPrintTargetOption>(
                discoveryResult.Targets
                    .Where(target => target.Format == PrintTargetFormat.Pdf)
                    .Select(target => new PdfPrintTargetOption(target))
                    .ToList());
            var selectedPdf = SelectPdfOption(pdfOptions, savedPdfTargetName);
            // The XPS fallback is found whether or not a PDF was selected.
            var xpsFallback = discoveryResult.Targets.FirstOrDefault(
                target => target.Format == PrintTargetFormat.Xps && target.IsAvailable);

            return new PrintTargetSelectionResult(
                pdfOptions,
                selectedPdf,
                xpsFallback,
                GetStatusMessage(
                    discoveryResult.ConfigurationState,
                    selectedPdf != null,
                    xpsFallback != null));
        }

        private static PdfPrintTargetOption SelectPdfOption(
            System.Collections.Generic.IEnumerable<PdfPrintTargetOption> pdfOptions,
            string savedPdfTargetName)
        {
            if (pdfOptions == null)
                throw new ArgumentNullException("pdfOptions");

            // The saved name wins only if that option is available; the match ignores case.
            // Otherwise the first available option is used, or null if there is none. For example,
            // saved "pdf a" with available "PDF A" and "PDF B" selects "PDF A".
            var available = pdfOptions.Where(option => option.IsAvailable);
            return available.FirstOrDefault(option =>
                 string.Equals(
                     option.Target.Name,
                     savedPdfTargetName,
                     StringComparison.OrdinalIgnoreCase))
                 ?? available.FirstOrDefault();
        }

        public static string GetStatusMessage(
            PrintTargetConfigurationState configurationState,
            bool hasAvailablePdf,
            bool hasAvailableXps)
        {
            // An empty message means no warning, because a usable PDF makes the configuration
            // state irrelevant.
            if (hasAvailablePdf)
                return string.Empty;

            // With neither PDF nor XPS available, the configuration state does not change the
            // message.
            if (!hasAvailableXps)
                return "Поддерживаемый принтер не найден.";

            // States other than MissingOrEmpty and Invalid all read as configured printers being
            // unavailable.
            switch (configurationState)
            {
                case PrintTargetConfigurationState.MissingOrEmpty:
                    return "PDF-принтеры не настроены. Будет использован Pilot XPS.";
                case PrintTargetConfigurationState.Invalid:
                    return "Ошибка конфигурации PDF-принтеров. Будет использован Pilot XPS.";
                default:
                    return "Настроенные PDF-принтеры недоступны. Будет использован Pilot XPS.";
            }
        }
    }
}
