using Autodesk.Revit.DB;

namespace RevitCompat;

/// <summary>
/// Методы расширения для <see cref="Document"/>.
/// </summary>
public static class DbDocumentExtensions
{
    /// <summary>
    /// Возвращает элемент заданного типа по идентификатору.
    /// </summary>
    /// <typeparam name="T">Тип элемента.</typeparam>
    /// <param name="doc"><see cref="Document"/>.</param>
    /// <param name="id">Идентификатор элемента.</param>
    /// <returns>Элемент.</returns>
    public static T? GetElement<T>(this Document doc, ElementId id) where T : class
    {
        // Returns null both when no element has this id and when the element is not of type T.
        return doc.GetElement(id) as T;
    }

    /// <summary>
    /// Возвращает элемент заданного типа по идентификатору.
    /// </summary>
    /// <typeparam name="T">Тип элемента.</typeparam>
    /// <param name="doc"><see cref="Document"/>.</param>
    /// <param name="id">Идентификатор элемента.</param>
    /// <returns>Элемент.</returns>
    public static T? GetElement<T>(this Document doc, long id) where T : class
    {
        // The id goes through NewElementId so the call works whether ElementId takes an int or a
        // long.
        ElementId elementId = ElementIdUtils.NewElementId(id);
        return doc.GetElement(elementId) as T;
    }

    /// <summary>
    /// Возвращает элемент по идентификатору.
    /// </summary>
    /// <param name="doc"><see cref="Document"/>.</param>
    /// <param name="id">Идентификатор элемента.</param>
    /// <returns>Элемент.</returns>
    public static Element? GetElement(this Document doc, long id)
    {
        // Same lookup without a type filter; null when no element has this id.
        ElementId elementId = ElementIdUtils.NewElementId(id);
        return doc.GetElement(elementId);
    }
}
