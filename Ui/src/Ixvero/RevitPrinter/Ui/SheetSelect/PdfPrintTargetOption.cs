/*
 * Wraps a PDF print target for display in a selection list, deriving its label and tooltip from
 * whether the target is available and which printers it lacks.
 */
using System.Linq;
using Ixvero.RevitPrinter.Contracts;

namespace Ixvero.RevitPrinter.Ui.SheetSelect
{
    public sealed class PdfPrintTargetOption
    {
        public PdfPrintTargetOption(PrintTarget target)
        {
            Target = target;
        }

        public PrintTarget Target { get; }

        /// <summary>
        /// An unavailable target keeps its name plus a suffix, so it can still be listed but reads
        /// as unusable.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return IsAvailable
                    ? Target.Name
                    : Target.Name + " (недоступен)";
            }
        }

        public bool IsAvailable
        {
            get { return Target.IsAvailable; }
        }

        /// <summary>
        /// Empty when available; otherwise the missing printer names follow the prefix,
        /// comma-separated (for example, A and B give "A, B").
        /// </summary>
        public string ToolTip
        {
            get
            {
                return IsAvailable
                    ? string.Empty
                    : "Не установлены принтеры: "
                      + string.Join(", ", Target.MissingPrinterNames);
            }
        }
    }
}
