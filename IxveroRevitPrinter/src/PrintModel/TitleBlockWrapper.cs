/*
 * Wraps a placed title block with its owning sheet, sheet number and size in millimeters, and
 * offers helpers that place it for printing. Sizes are read from the sheet height and width
 * parameters, converted out of internal units, then converted from the document's length unit into
 * millimeters. The print helpers find an origin as the lowest X and Y among all title blocks on
 * the same sheet. They express margins from that origin as fractional inch values.
 */
using Autodesk.Revit.DB;
using RevitCompat;

namespace Ixvero.RevitPrinter.PrintModel;

internal class TitleBlockWrapper
{
    internal TitleBlockWrapper(FamilyInstance titleBlock)
    {
        TitleBlock = titleBlock;
        // The owner view of a title block instance is the sheet it is placed on, and the cast
        // requires that view to be a ViewSheet.
        ViewSheet = (ViewSheet)Doc.GetElement(titleBlock.OwnerViewId);
        GetSheetSizes(out var width, out var height);
        Width = ToMillimeters(width);
        Height = ToMillimeters(height);
        
        SheetNumber = titleBlock.get_Parameter(BuiltInParameter.SHEET_NUMBER).AsString();
    }

    internal Document Doc => TitleBlock.Document;

    internal long Id => TitleBlock.Id.GetValue();

    internal string Name => ViewSheet.Name;

    internal double Height { get; }

    /// <summary>
    /// Each read runs a fresh collector over all title blocks in the document and keeps those on
    /// this sheet, including this one.
    /// </summary>
    internal IEnumerable<FamilyInstance> SheetNeighbours
    {
        get
        {
            var collector = new FilteredElementCollector(Doc)
                .OfCategory(BuiltInCategory.OST_TitleBlocks)
                .WhereElementIsNotElementType();
            var elements = collector.ToElements();
            collector.Dispose();
            return elements.Where(x => x.OwnerViewId == ViewSheet.Id).Cast<FamilyInstance>();
        }
    }

    internal string SheetNumber { get; }

    internal FamilyInstance TitleBlock { get; }

    internal ViewSheet ViewSheet { get; }

    internal double Width { get; }
    
    
    /// <summary>
    /// Returns null instead of throwing for elements outside the title block category or already
    /// invalidated.
    /// </summary>
    internal static TitleBlockWrapper NewTitleBlock(FamilyInstance titleBlock)
    {
        if (titleBlock.Category.AsBuiltIn() != BuiltInCategory.OST_TitleBlocks)
            return null;

        if (!titleBlock.IsValidObject)
            return null;

        return new TitleBlockWrapper(titleBlock);
    }
    
    internal XYZ GetPrintMargin(XYZ originPoint)
    {
        // If the location is not a LocationPoint, the null-conditional makes the difference null
        // and the offset falls back to 0.
        var x = (originPoint.X - (TitleBlock.Location as LocationPoint)?.Point.X) ?? 0;
        x = UnitUtilsWrapper.ConvertFromInternalUnits(x, UnitTypeIdWrapper.FractionalInches);
        var y = (originPoint.Y - (TitleBlock.Location as LocationPoint)?.Point.Y) ?? 0;
        y = UnitUtilsWrapper.ConvertFromInternalUnits(y, UnitTypeIdWrapper.FractionalInches);

        return new XYZ(x, y, 0);
    }
    
    internal XYZ GetPrintMarginByBottomLeft(XYZ originPoint)
    {
        var bBoxMin = TitleBlock.get_BoundingBox(ViewSheet).Min;
        var x = originPoint.X - bBoxMin.X;
        x = UnitUtilsWrapper.ConvertFromInternalUnits(x, UnitTypeIdWrapper.FractionalInches);
        var y = originPoint.Y - bBoxMin.Y;
        y = UnitUtilsWrapper.ConvertFromInternalUnits(y, UnitTypeIdWrapper.FractionalInches);

        return new XYZ(x, y, 0);
    }
    
    internal XYZ GetPrintOriginPoint()
    {
        // X and Y minima are taken independently, so boxes with minimum corners (1,5) and (3,2)
        // give (1,2), which need not be any box's corner.
        var leftMostPoint = SheetNeighbours.First().get_BoundingBox(ViewSheet).Min;

        foreach (var neighbour in SheetNeighbours)
        {
            var neighbourBBox = neighbour.get_BoundingBox(ViewSheet);
            if (neighbourBBox.Min.X < leftMostPoint.X)
                leftMostPoint = new XYZ(neighbourBBox.Min.X, leftMostPoint.Y, 0);
            if (neighbourBBox.Min.Y < leftMostPoint.Y)
                leftMostPoint = new XYZ(leftMostPoint.X, neighbourBBox.Min.Y, 0);
        }

        return leftMostPoint ;
    }
    
    internal double GetSheetSize(SheetSide sheetSide)
    {
        var sizeParameterId = sheetSide == SheetSide.Height
            ? BuiltInParameter.SHEET_HEIGHT
            : BuiltInParameter.SHEET_WIDTH;
        var sizeParameter = TitleBlock.get_Parameter(sizeParameterId);
        // Passing the parameter lets the conversion use that parameter's own unit instead of a
        // fixed one.
        return UnitUtilsWrapper.ConvertFromInternalUnits(sizeParameter.AsDouble(), sizeParameter);
    }

    private void GetSheetSizes(out double width, out double height)
    {
        width = GetSheetSize(SheetSide.Width);
        height = GetSheetSize(SheetSide.Height);
    }
    
    private double ToMillimeters(double n)
    {
        // Treats n as being in the unit that the document's length format options use, so a
        // document showing millimeters leaves the value unchanged.
        return UnitUtilsWrapper.Convert(n,
            UnitUtilsWrapper.GetUnitTypeIdWrapper(UnitUtilsWrapper.GetFormatOptionsWrapper(Doc.GetUnits(),
                SpecTypeIdWrapper.Length)), UnitTypeIdWrapper.Millimeters);
    }

    internal enum SheetSide
    {
        Width,
        Height
    }
}
