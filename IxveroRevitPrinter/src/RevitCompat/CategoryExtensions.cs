using Autodesk.Revit.DB;

namespace RevitCompat;

/// <summary>
/// Методы расширения для <see cref="Category"/>.
/// </summary>
public static class CategoryExtensions
{
    /// <summary>
    /// Возвращает встроенное значение для категории, если возможно.
    /// </summary>
    public static BuiltInCategory AsBuiltIn(this Category category)
    {
        // A null Id maps to INVALID instead of letting GetValue throw.
        if (category.Id == null) return BuiltInCategory.INVALID;

        long value = category.Id.GetValue();
        // Only negative ids that fit in an int can be built-in categories; positive ids and values
        // below int.MinValue return INVALID.
        if (value < 0 && value >= int.MinValue) return (BuiltInCategory)value;
        return BuiltInCategory.INVALID;
    }
}
