// Plain stand-in for the Revit API's printing (Autodesk.Revit.DB), written from the add-in's calls
// only. Paper sizes are the selected OS printer's (System.Drawing.Printing); a print to file writes
// a file at PrintToFileName; saved print settings are elements of the document.
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum PrintRange
    {
        Current,
        Visible,
        Select,
    }

    public enum ZoomType
    {
        FitToPage,
        Zoom,
    }

    public enum PaperPlacementType
    {
        Center,
        LowerLeft,
        Margins,
    }

    public enum MarginType
    {
        NoMargin,
        PrinterLimit,
        UserDefined,
    }

    public enum PageOrientationType
    {
        Portrait,
        Landscape,
    }

    public enum VirtualPrinterType
    {
        None,
        AdobePDF,
        XPSDocumentWriter,
    }

    public class PaperSize
    {
        internal PaperSize(string name) => Name = name;

        public string Name { get; }
    }

    public class PrintParameters
    {
        public ZoomType ZoomType { get; set; }

        public int Zoom { get; set; }

        public PaperPlacementType PaperPlacement { get; set; }

        public MarginType MarginType { get; set; }

        public PaperSize PaperSize { get; set; }

        public PageOrientationType PageOrientation { get; set; }

        public double UserDefinedMarginX { get; set; }

        public double UserDefinedMarginY { get; set; }

        internal PrintParameters Copy() => (PrintParameters)MemberwiseClone();
    }

    public interface IPrintSetting
    {
        PrintParameters PrintParameters { get; }
    }

    public class InSessionPrintSetting : IPrintSetting
    {
        public PrintParameters PrintParameters { get; } = new PrintParameters();
    }

    public class PrintSetting : Element, IPrintSetting
    {
        internal PrintSetting(Document document, string name, PrintParameters parameters)
            : base(document, document.NextId, name, null, new Parameter[0])
        {
            PrintParameters = parameters;
        }

        public PrintParameters PrintParameters { get; }
    }

    public class PrintSetup
    {
        private readonly Document _document;

        internal PrintSetup(Document document)
        {
            _document = document;
            CurrentPrintSetting = InSession;
        }

        public IPrintSetting CurrentPrintSetting { get; set; }

        public InSessionPrintSetting InSession { get; } = new InSessionPrintSetting();

        /// <summary>Saves a copy of the current settings under a new name.</summary>
        public bool SaveAs(string newName)
        {
            if (new FilteredElementCollector(_document).OfClass(typeof(PrintSetting)).Any(e => e.Name == newName))
            {
                throw new Exceptions.InvalidOperationException(
                    "Save of the print setup was unsuccessful; this may be because the name is already in use.");
            }

            new PrintSetting(_document, newName, CurrentPrintSetting.PrintParameters.Copy());
            return true;
        }

        /// <summary>Deletes the current saved setting; the in-session one becomes current.</summary>
        public bool Delete()
        {
            if (CurrentPrintSetting is not PrintSetting setting)
            {
                throw new Exceptions.InvalidOperationException("The in-session print setting cannot be deleted.");
            }

            _document.Elements.Remove(setting);
            CurrentPrintSetting = InSession;
            return true;
        }
    }

    public class PrintManager
    {
        private readonly Document _document;

        internal PrintManager(Document document)
        {
            _document = document;
            PrintSetup = new PrintSetup(document);
        }

        public string PrinterName { get; private set; }

        public PrintRange PrintRange { get; set; } = PrintRange.Visible;

        public PrintSetup PrintSetup { get; }

        public bool PrintToFile { get; set; }

        public string PrintToFileName { get; set; }

        /// <summary>
        /// This is fixed at None in this stub for every printer. In Revit it reports the virtual
        /// printer type of the selected printer.
        /// </summary>
        public VirtualPrinterType IsVirtual => VirtualPrinterType.None;

        public IEnumerable<PaperSize> PaperSizes
            => new PrinterSettings { PrinterName = PrinterName }.PaperSizes.Cast<System.Drawing.Printing.PaperSize>()
                .Select(p => new PaperSize(p.PaperName)).ToList();

        public void SelectNewPrintDriver(string printerName) => PrinterName = printerName;

        /// <summary>
        /// This does nothing in this stub, because settings take effect as soon as they are set. In
        /// Revit it applies the print manager's changed settings.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Prints the view with the current settings; to a file at PrintToFileName when printing to file.</summary>
        public bool SubmitPrint(View view)
        {
            var parameters = PrintSetup.CurrentPrintSetting.PrintParameters;
            if (parameters.PaperSize == null || !_document.Elements.Contains(view))
            {
                return false;
            }

            if (PrintToFile)
            {
                System.IO.File.WriteAllText(PrintToFileName,
                    $"{PrinterName}: {view.Name}, {parameters.PaperSize.Name} {parameters.PageOrientation}, " +
                    $"margins {parameters.UserDefinedMarginX} x {parameters.UserDefinedMarginY}, zoom {parameters.Zoom}");
            }

            return true;
        }
    }
}
