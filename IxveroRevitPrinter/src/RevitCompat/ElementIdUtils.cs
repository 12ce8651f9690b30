using System.Reflection;
using Autodesk.Revit.DB;

namespace RevitCompat;

/// <summary>
/// Класс для работы с идентификатором <see cref="ElementId"/>.
/// Поскольку состав типа менялся от версии к версии, данный класс призван сгладить эти изменения.
/// </summary>
public static class ElementIdUtils
{
    private const string ValuePropertyName = "Value";
    private const string IntegerValuePropertyName = "IntegerValue";
    private static readonly Func<ElementId, long> _getValueFunc;

    /// <summary>
    /// Resolving once here makes an unsupported API fail at first use of the class rather than on
    /// every call.
    /// </summary>
    static ElementIdUtils()
    {
        try
        {
            _getValueFunc = ResolveGetValueFunc();
        }
        catch (Exception ex)
        {
            // An exception from a static constructor surfaces as TypeInitializationException, and
            // every later use of this class fails the same way.
            throw new Exception(
                "Критическая ошибка при инициализации ElementIdUtils", ex);
        }
    }

    /// <summary>
    /// Возвращает значение <see cref="ElementId"/>.
    /// </summary>
    /// <param name="elementId"><see cref="ElementId"/>.</param>
    /// <returns>Числовое значение в виде <see cref="long"/>.</returns>
    public static long GetValue(this ElementId elementId)
    {
        if (elementId == null)
        {
            throw new ArgumentNullException(nameof(elementId), "Переданный объект elementId не должен быть null!");
        }

        // Any reflection failure is wrapped so callers see a single exception type with the
        // original as inner exception.
        try
        {
            return _getValueFunc(elementId);
        }
        catch (Exception ex)
        {
            throw new Exception("Ошибка при получении значения ElementId", ex);
        }
    }

    /// <summary>
    /// Создаёт новый <see cref="ElementId"/> по значению типа <see cref="long"/>.
    /// </summary>
    /// <param name="id">Числовое значение в виде <see cref="long"/>.</param>
    /// <returns><see cref="ElementId"/>.</returns>
    public static ElementId NewElementId(long id)
    {
        // Both constructors are looked up on every call, with the long one tried first.
        ConstructorInfo? constructorOlder = typeof(ElementId).GetConstructor([typeof(int)]);
        ConstructorInfo? constructorNewer = typeof(ElementId).GetConstructor([typeof(long)]);
        // On the older API the value is cast to int, so an id outside int range is truncated
        // without error, for example 4294967297 becomes 1.
        object? result = constructorNewer?.Invoke([id]) ?? constructorOlder?.Invoke([(int)id]);

        return (ElementId)result!;
    }

    /// <summary>
    /// Определяет метод для получения значения ElementId по типу класса <see cref="ElementId"/>.
    /// </summary>
    private static Func<ElementId, long> ResolveGetValueFunc()
    {
        Type targetType = typeof(ElementId);

        // The long Value property is tried before IntegerValue, so an API that exposes both uses
        // the wider one.
        PropertyInfo? valueProperty = TryGetProperty(targetType, ValuePropertyName, typeof(long));
        if (valueProperty != null)
        {
            return id => (long)valueProperty.GetValue(id)!;
        }

        PropertyInfo? integerValueProperty = TryGetProperty(targetType, IntegerValuePropertyName, typeof(int));
        if (integerValueProperty != null)
        {
            // The int is widened to long, so callers always receive long whichever property
            // exists.
            return id => (int)integerValueProperty.GetValue(id)!;
        }

        throw new NotSupportedException(
            $"Не удалось найти свойство '{ValuePropertyName}' или '{IntegerValuePropertyName}' для ElementId! " +
            $"Текущая версия Revit API не поддерживается.");
    }

    /// <summary>
    /// Возвращает свойство, если существует и соответствует тип.
    /// </summary>
    private static PropertyInfo? TryGetProperty(Type targetType, string name, Type expectedType)
    {
        PropertyInfo? property = targetType.GetProperty(name);
        // The type check rejects a same-named property of another type, which would otherwise make
        // the cast in the getter fail.
        return property != null && property.PropertyType == expectedType ? property : null;
    }
}
