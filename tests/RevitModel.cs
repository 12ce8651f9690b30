/*
 * Builds the Revit documents that the printing and add-in tests run against. Sizes are given in
 * millimetres and stored in feet. Each title block gets a bounding box plus sheet number, width
 * and height parameters. TwoSheets assembles one fixed project, and Context wraps a document into
 * the context the command code takes.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ixvero.RevitPrinter.RevitApp;

namespace Tests
{
    /// <summary>Small stand-in models the Revit tests build.</summary>
    internal static class RevitModel
    {
        /// <summary>
        /// There are 304.8 mm in a foot, so 210 mm is about 0.689 ft.
        /// </summary>
        internal static double Feet(double millimeters) => millimeters / 304.8;

        /// <summary>
        /// The box starts at (x, y) in feet and spans the converted size. The same feet values fill
        /// SHEET_WIDTH and SHEET_HEIGHT, and any extra parameters follow those three.
        /// </summary>
        internal static FamilyInstance TitleBlock(Document doc, long id, ViewSheet sheet, double widthMm, double heightMm, double x = 0, double y = 0, params Parameter[] extra)
            => new FamilyInstance(doc, id, "Основная надпись", sheet,
                new BoundingBoxXYZ { Min = new XYZ(x, y, 0), Max = new XYZ(x + Feet(widthMm), y + Feet(heightMm), 0) },
                new[]
                {
                    new Parameter("Номер листа", sheet.SheetNumber, BuiltInParameter.SHEET_NUMBER),
                    new Parameter("Ширина", Feet(widthMm), BuiltInParameter.SHEET_WIDTH),
                    new Parameter("Высота", Feet(heightMm), BuiltInParameter.SHEET_HEIGHT),
                }.Concat(extra).ToArray());

        /// <summary>
        /// Sheet 101 "План" (АР / Этап 1) holds title blocks 1001 (A4 portrait) and 1002 (A3
        /// landscape, 1 ft right and 0.5 ft up); sheet 102 "Разрез" (АР) holds 1003 (A4 portrait).
        /// </summary>
        internal static Document TwoSheets(params string[] dwgSetupNames)
        {
            var doc = new Document(@"C:\Проекты\Дом.rvt", dwgSetupNames: dwgSetupNames);
            // The first "Стадия" parameter is null, which tests how the parser handles duplicate
            // names.
            new ProjectInfo(doc, 1, new Parameter("Стадия", null), new Parameter("Стадия", "П"), new Parameter("Шифр", "Д-1"));
            var plan = new ViewSheet(doc, 101, "A101", "План", new[] { "АР", "Этап 1" }, new Parameter("Разработал", "Иванов"));
            var section = new ViewSheet(doc, 102, "A102", "Разрез", new[] { "АР" });
            TitleBlock(doc, 1001, plan, 210, 297, extra: new Parameter("Изм.", 2));
            TitleBlock(doc, 1002, plan, 420, 297, 1, 0.5);
            TitleBlock(doc, 1003, section, 210, 297);
            return doc;
        }

        /// <summary>
        /// The document is wrapped in UIDocument, UIApplication and ExternalCommandData, the chain
        /// RevitContext is built from.
        /// </summary>
        internal static RevitContext Context(Document doc)
            => new RevitContext(new ExternalCommandData(new UIApplication(new UIDocument(doc))));
    }
}
