/*
 * Adds typed and long-id overloads of Document.GetElement. Long ids become ElementId through
 * ElementIdUtils.NewElementId, and the generic forms cast with as, so an element that is not a T
 * yields null instead of an exception.
 */
using Autodesk.Revit.DB;

namespace RevitCompat
{
    /// <summary>
    /// Набор расширений, обеспечивающий совместимость с разными версиями Карнал.. то есть ревита
    /// </summary>
    public static class DbDocumentExtensions
    {
        public static T GetElement<T>(this Document doc, ElementId id) 
            where T: class
        {
            return doc.GetElement(id) as T;
        }

        public static T GetElement<T>(this Document doc, long id)
            where T: class
        {
            return doc.GetElement(ElementIdUtils.NewElementId(id)) as T;
        }

        public static Element GetElement(this Document doc, long id)
        {
            return doc.GetElement(ElementIdUtils.NewElementId(id));
        }
    }
}
