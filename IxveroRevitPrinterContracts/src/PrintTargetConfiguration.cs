/*
 * Holds the list of configured PDF targets. Validation rejects a null list.
 */
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public sealed class PrintTargetConfiguration
    {
        public List<PdfPrintTargetConfiguration> PdfTargets { get; set; }
    }
}
