/*
 * Holds the outcome of target selection: the PDF options, the chosen PDF option, the XPS fallback
 * and a status message. From these it derives which target printing will actually use.
 */
using System.Collections.Generic;
using Ixvero.RevitPrinter.Contracts;

namespace Ixvero.RevitPrinter.Ui.SheetSelect
{
    public sealed class PrintTargetSelectionResult
    {
        internal PrintTargetSelectionResult(
            IReadOnlyList<PdfPrintTargetOption> pdfOptions,
            PdfPrintTargetOption selectedPdfOption,
            PrintTarget xpsFallback,
            string statusMessage)
        {
            PdfOptions = pdfOptions;
            SelectedPdfOption = selectedPdfOption;
            XpsFallback = xpsFallback;
            StatusMessage = statusMessage;
        }

        public IReadOnlyList<PdfPrintTargetOption> PdfOptions { get; }

        public PdfPrintTargetOption SelectedPdfOption { get; }

        public PrintTarget XpsFallback { get; }

        /// <summary>
        /// Prefers the selected PDF only while it reports itself available, and otherwise returns
        /// the XPS fallback. The result is null when neither exists, which makes
        /// HasSupportedPrintTarget false.
        /// </summary>
        public PrintTarget EffectivePrintTarget
        {
            get
            {
                return (SelectedPdfOption?.IsAvailable ?? false)
                    ? SelectedPdfOption.Target
                    : XpsFallback;
            }
        }

        public bool HasSupportedPrintTarget
        {
            get { return EffectivePrintTarget != null; }
        }

        public string StatusMessage { get; }
    }
}
