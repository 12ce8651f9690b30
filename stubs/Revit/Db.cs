// Plain stand-in for the Revit API's database side (Autodesk.Revit.DB), written from the add-in's
// calls only: an in-memory document of elements with parameters, a collector and the browser's
// sheet folders. A host builds a document through the constructors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class InvalidOperationException : System.InvalidOperationException
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_TitleBlocks = -2000280,
        OST_Sheets = -2003100,
        OST_ProjectInformation = -2003101,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        SHEET_NUMBER = -1007401,
        SHEET_WIDTH = -1007410,
        SHEET_HEIGHT = -1007411,
    }

    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId,
    }

    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(long id) => Value = id;

        public ElementId(int id) => Value = id;

        public long Value { get; }

        public bool Equals(ElementId other) => other is not null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId left, ElementId right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(ElementId left, ElementId right) => !(left == right);
    }

    public class Category
    {
        internal Category(BuiltInCategory category) => Id = new ElementId((long)category);

        public ElementId Id { get; }
    }

    public class Definition
    {
        internal Definition(string name) => Name = name;

        public string Name { get; }
    }

    /// <summary>
    /// A value of its element; the storage type follows the value given (null: no value). Lengths
    /// are stored in feet, Revit's internal unit.
    /// </summary>
    public class Parameter
    {
        private readonly object _value;

        public Parameter(string name, object value, BuiltInParameter builtIn = BuiltInParameter.INVALID)
        {
            Definition = new Definition(name);
            _value = value;
            BuiltIn = builtIn;
            StorageType = value switch
            {
                int => StorageType.Integer,
                double => StorageType.Double,
                ElementId => StorageType.ElementId,
                _ => StorageType.String,
            };
        }

        internal BuiltInParameter BuiltIn { get; }

        internal Element Element { get; set; }

        public Definition Definition { get; }

        public bool HasValue => _value != null;

        public StorageType StorageType { get; }

        public int AsInteger() => _value is int value ? value : 0;

        public double AsDouble() => _value is double value ? value : 0;

        public string AsString() => _value as string;

        public ElementId AsElementId() => _value as ElementId;

        /// <summary>The display unit of a length: the document's.</summary>
        public ForgeTypeId GetUnitTypeId() => Element.Document.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }
    }

    public class Location
    {
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) => Point = point;

        public XYZ Point { get; }
    }

    public class Element
    {
        private readonly List<Parameter> _parameters;

        /// <summary>Adds the element to the document.</summary>
        protected Element(Document document, long id, string name, BuiltInCategory? category, IEnumerable<Parameter> parameters)
        {
            Document = document;
            Id = new ElementId(id);
            Name = name;
            Category = category == null ? null : new Category(category.Value);
            _parameters = parameters.ToList();
            _parameters.ForEach(p => p.Element = this);
            document.Elements.Add(this);
        }

        public Document Document { get; }

        public ElementId Id { get; }

        public virtual string Name { get; }

        public Category Category { get; }

        public virtual ElementId OwnerViewId => null;

        public virtual Location Location => null;

        public bool IsValidObject => Document.Elements.Contains(this);

        /// <summary>One parameter for each name, the first of that name.</summary>
        public IEnumerable<Parameter> ParametersMap => _parameters.GroupBy(p => p.Definition.Name).Select(g => g.First()).ToList();

        public IEnumerable<Parameter> Parameters => _parameters.ToList();

        public Parameter get_Parameter(BuiltInParameter parameter) => _parameters.FirstOrDefault(p => p.BuiltIn == parameter);

        public virtual BoundingBoxXYZ get_BoundingBox(View view) => null;
    }

    public class ProjectInfo : Element
    {
        public ProjectInfo(Document document, long id, params Parameter[] parameters)
            : base(document, id, "Сведения о проекте", BuiltInCategory.OST_ProjectInformation, parameters)
        {
        }
    }

    public class View : Element
    {
        protected View(Document document, long id, string name, BuiltInCategory category, IEnumerable<Parameter> parameters)
            : base(document, id, name, category, parameters)
        {
        }
    }

    public class ViewSheet : View
    {
        /// <param name="folders">The sheet's folders in the project browser, outermost first.</param>
        public ViewSheet(Document document, long id, string sheetNumber, string name, IEnumerable<string> folders, params Parameter[] parameters)
            : base(document, id, name, BuiltInCategory.OST_Sheets, parameters)
        {
            SheetNumber = sheetNumber;
            Folders = folders.ToList();
        }

        public string SheetNumber { get; }

        internal List<string> Folders { get; }
    }

    /// <summary>A title block placed on a sheet.</summary>
    public class FamilyInstance : Element
    {
        private readonly BoundingBoxXYZ _box;

        public FamilyInstance(Document document, long id, string name, ViewSheet sheet, BoundingBoxXYZ box, params Parameter[] parameters)
            : base(document, id, name, BuiltInCategory.OST_TitleBlocks, parameters)
        {
            OwnerViewId = sheet.Id;
            _box = box;
            Location = new LocationPoint(box.Min);
        }

        public override ElementId OwnerViewId { get; }

        public override Location Location { get; }

        public override BoundingBoxXYZ get_BoundingBox(View view) => _box;
    }

    public class Document
    {
        internal readonly List<Element> Elements = new List<Element>();
        private readonly Units _units;

        /// <param name="lengthUnit">The project's length unit; millimetres when null.</param>
        /// <param name="dwgSetupNames">The DWG export setups saved in the model.</param>
        public Document(string pathName, ForgeTypeId lengthUnit = null, IEnumerable<string> dwgSetupNames = null)
        {
            PathName = pathName;
            _units = new Units(lengthUnit ?? UnitTypeId.Millimeters);
            DwgSetupNames = dwgSetupNames?.ToList() ?? new List<string>();
            PrintManager = new PrintManager(this);
        }

        internal List<string> DwgSetupNames { get; }

        internal long NextId => Elements.Count == 0 ? 1 : Elements.Max(e => e.Id.Value) + 1;

        public string PathName { get; }

        public ProjectInfo ProjectInformation => Elements.OfType<ProjectInfo>().FirstOrDefault();

        public PrintManager PrintManager { get; }

        public Element GetElement(ElementId id) => Elements.FirstOrDefault(e => e.Id == id);

        public Units GetUnits() => _units;

        /// <summary>Writes one .dwg file for each sheet into the folder; false when an id is no sheet.</summary>
        public bool Export(string folder, string name, ICollection<ElementId> views, DWGExportOptions options)
        {
            // Each sheet gets a short line of text in place of drawing data, whereas Revit writes
            // real DWG drawings. An id that is missing or not a sheet is dropped by OfType, so the
            // count check turns it into false.
            var sheets = views.Select(GetElement).OfType<ViewSheet>().ToList();
            if (sheets.Count != views.Count)
            {
                return false;
            }

            foreach (var sheet in sheets)
            {
                var fileName = string.Join("_", $"{name}Лист - {sheet.SheetNumber} - {sheet.Name}.dwg".Split(System.IO.Path.GetInvalidFileNameChars()));
                System.IO.File.WriteAllText(System.IO.Path.Combine(folder, fileName),
                    $"DWG {sheet.SheetNumber} {sheet.Name}; setup: {options.Name ?? "<по умолчанию>"}; merged views: {options.MergedViews}");
            }

            return true;
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document) => _elements = document.Elements.ToList();

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
            => _elements = document.Elements.Where(e => elementIds.Contains(e.Id)).ToList();

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            _elements = _elements.Where(e => e.Category?.Id.Value == (long)category);
            return this;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        /// <summary>The stand-in holds no element types, so every element passes.</summary>
        public FilteredElementCollector WhereElementIsNotElementType() => this;

        public IList<Element> ToElements() => _elements.ToList();

        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class FolderItemInfo
    {
        internal FolderItemInfo(string name) => Name = name;

        public string Name { get; }
    }

    public class BrowserOrganization : IDisposable
    {
        private readonly Document _document;

        private BrowserOrganization(Document document) => _document = document;

        public static BrowserOrganization GetCurrentBrowserOrganizationForSheets(Document document) => new BrowserOrganization(document);

        public IList<FolderItemInfo> GetFolderItems(ElementId sheetId)
            => ((ViewSheet)_document.GetElement(sheetId)).Folders.Select(f => new FolderItemInfo(f)).ToList();

        public void Dispose()
        {
        }
    }

    public class Transaction : IDisposable
    {
        /// <summary>
        /// Start and Commit do nothing in this stub, and the document takes changes without them.
        /// Revit, by contrast, throws when a document is modified outside a started transaction.
        /// </summary>
        public Transaction(Document document, string name)
        {
        }

        public void Start()
        {
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    public class BaseExportOptions
    {
        public string Name { get; protected set; }

        public static IList<string> GetPredefinedSetupNames(Document document) => document.DwgSetupNames.ToList();
    }

    public class DWGExportOptions : BaseExportOptions
    {
        public bool MergedViews { get; set; }

        /// <summary>Null when the model holds no setup of that name.</summary>
        public static DWGExportOptions GetPredefinedOptions(Document document, string name)
            => document.DwgSetupNames.Contains(name) ? new DWGExportOptions { Name = name } : null;
    }
}
