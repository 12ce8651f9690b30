/*
 * Reads and creates ElementId values through reflection, so one build runs against APIs where the
 * id is a long Value or an int IntegerValue. GetValue always widens the result to long, and
 * NewElementId tries the long constructor before the int one.
 */
using System;
using System.Reflection;
using Autodesk.Revit.DB;

namespace RevitCompat
{
    public static class ElementIdUtils
    {
        private const string ValuePropertyName        = "Value";
        private const string IntegerValuePropertyName = "IntegerValue";

        private static readonly Func<ElementId, long> _getValueFunc;

        static ElementIdUtils()
        {
            try
            {
                // The getter is resolved once so that GetValue does no property lookup per call.
                // If resolution fails, the static constructor throws and every later use of the
                // class raises TypeInitializationException.
                _getValueFunc = ResolveGetValueFunc();
            }
            catch(Exception ex)
            {
                throw new Exception("Критическая ошибка при инициализации ElementIdUtils", ex);
            }
        }

        public static long GetValue(this ElementId elementId)
        {
            // Null is rejected up front. Any exception from the resolved getter is rewrapped, with
            // the original kept as the inner exception.
            if(elementId == null)
            {
                throw new ArgumentNullException(nameof(elementId), "Переданный объект elementId не должен быть null!");
            }
            try
            {
                return _getValueFunc(elementId);
            }
            catch(Exception ex)
            {
                throw new Exception("Ошибка при получении значения ElementId", ex);
            }
        }

        public static ElementId NewElementId(long id)
        {
            var valueConstructor        = typeof(ElementId).GetConstructor(new[] { typeof(int) });
            var integerValueConstructor = typeof(ElementId).GetConstructor(new[] { typeof(long) });

            // GetConstructor returns null when the API has no such overload. The null-conditional
            // Invoke then leaves element null, and the int constructor is tried next.
            var element = integerValueConstructor?.Invoke(new object[] { id });

            if(element == null)
            {
                element = valueConstructor?.Invoke(new object[] { (int)id });
            }

            // If neither constructor exists, element is still null and the cast returns null.
            return (ElementId)element;
        }

        private static Func<ElementId, long> ResolveGetValueFunc()
        {
            var elementIdType = typeof(ElementId);

            // 2024+ : Значение через 'Value'
            var valueProperty = TryGetProperty(elementIdType, ValuePropertyName, typeof(long));

            if(valueProperty != null)
            {
                return id => (long)valueProperty.GetValue(id);
            }

            // До 2024 : Значение через 'IntegerValue'
            var integerValueProperty = TryGetProperty(elementIdType, IntegerValuePropertyName, typeof(int));

            if(integerValueProperty != null)
            {
                // The boxed int is unboxed as int and then widened to long. Unboxing a boxed int
                // straight to long would throw InvalidCastException.
                return id => (int)integerValueProperty.GetValue(id);
            }

            throw new NotSupportedException($"Не удалось найти свойство '{ValuePropertyName}' или '{IntegerValuePropertyName}' для ElementId! " +
                                             "Текущая версия Revit API не поддерживается.");
        }

        private static PropertyInfo TryGetProperty(Type targetType, string name, Type expectedType)
        {
            var property = targetType.GetProperty(name);

            // The type must match exactly. A Value property of any other type is therefore
            // ignored, and the IntegerValue lookup runs next.
            if(property != null && property.PropertyType == expectedType)
            {
                return property;
            }

            return null;
        }
    }
}
