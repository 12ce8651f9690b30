/*
 * Converts Revit unit values and reads project format options on Revit APIs that either have or
 * lack the UnitTypeId type. The static constructor inspects the Revit assembly once and fills five
 * delegate fields. One branch makes reflection calls through the DisplayUnitType and UnitType
 * enums, the other through the UnitTypeId and SpecTypeId properties. The public methods only
 * forward to those delegates. A ForgeTypeIdWrapper is resolved by its LegacyName in the enum
 * branch and by its PropertyName in the UnitTypeId branch, and the object returned by
 * GetUnitTypeIdWrapper is the kind of value Convert expects as its source unit.
 */
using System.Reflection;
using Autodesk.Revit.DB;

namespace Ixvero.RevitPrinter.PrintModel;

/// <summary>
/// Содержит методы-обертки для доступа к API Revit 2021 и выше, используя UnitTypeId вместо DisplayUnitType.
/// В Revit 2020 и старее вызовы конвертируются в UnitType API.
/// </summary>
internal static class UnitUtilsWrapper
{
    #region СТАРЫЕ ФУНКЦИИ

    /// <summary>
    /// Assigned once per process by the static constructor and never reassigned afterwards.
    /// </summary>
    private static readonly Func<double, ForgeTypeIdWrapper, double> _ConvertFromInternalUnits;
    private static readonly Func<double, Parameter, double> _ConvertParameterFromInternalUnits;
    private static readonly Func<double, object, ForgeTypeIdWrapper, double> _Convert;
    private static readonly Func<Units, ForgeTypeIdWrapper, FormatOptions> _GetFormatOptions;
    private static readonly Func<FormatOptions, object> _GetUnitTypeId;

    static UnitUtilsWrapper()
    {
        // Types are looked up by name so the code loads against either API; a missing type yields
        // null rather than an exception, and only unitTypeIdType decides the branch.
        Type unitTypeIdType = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.UnitTypeId");
        Type forgeTypeIdType = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");
        Type specTypeIdType = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.SpecTypeId");
        Type displayUnitType = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.DisplayUnitType");
        Type unitType = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.UnitType");

        // Старый API
        if (unitTypeIdType == null)
        {
            _ConvertFromInternalUnits = (value, unitTypeId) =>
            {
                // DisplayUnitType is an enum, so the field is static and the GetValue argument is
                // ignored; a LegacyName with no matching member makes GetField return null and the
                // call throws NullReferenceException.
                object displayUnit = displayUnitType.GetField(unitTypeId.LegacyName).GetValue(displayUnitType);
                // Invoke boxes the arguments and returns object, hence the cast back to double.
                return (double)typeof(UnitUtils).GetMethod("ConvertFromInternalUnits").Invoke(null, new[]
                    { value, displayUnit });
            };

            // Uses the parameter's own display unit, so no wrapper is needed to pick the target
            // unit.
            _ConvertParameterFromInternalUnits = (value, parameter) =>
            {
                // ReSharper disable once PossibleNullReferenceException
                object parameterDisplayUnit = typeof(Parameter).GetProperty("DisplayUnitType").GetValue(parameter);
                return (double)typeof(UnitUtils).GetMethod("ConvertFromInternalUnits").Invoke(null, new[]
                    { value, parameterDisplayUnit });
            };

            _Convert = (value, currentUnitTypeId, desiredUnitTypeId) =>
            {
                object desiredDisplayUnit =
                    displayUnitType.GetField(desiredUnitTypeId.LegacyName).GetValue(displayUnitType);
                // The dynamic casts defer overload resolution to run time, so UnitUtils.Convert
                // binds to the actual runtime types of both unit values; currentUnitTypeId must
                // already be a unit value of the running API, such as one returned by
                // GetUnitTypeIdWrapper.
                return UnitUtils.Convert(value, (dynamic)currentUnitTypeId, (dynamic)desiredDisplayUnit);
            };

            _GetFormatOptions = (units, specTypeId) =>
            {
                object specType = unitType.GetField(specTypeId.LegacyName).GetValue(unitType);
                return ((dynamic)units).GetFormatOptions((dynamic)specType);
            };

            // Yields a DisplayUnitType enum value boxed as object.
            _GetUnitTypeId = formatOptions => ((dynamic)formatOptions).DisplayUnits;
        }
        else
        {
            // Новый API
            _ConvertFromInternalUnits = (value, unitTypeId) =>
            {
                // UnitTypeId exposes units as static properties, hence GetValue(null).
                object forgeUnitTypeId = unitTypeIdType.GetProperty(unitTypeId.PropertyName).GetValue(null);
                // Passing the parameter types selects the (double, ForgeTypeId) overload of
                // ConvertFromInternalUnits.
                return (double)typeof(UnitUtils).GetMethod("ConvertFromInternalUnits", new[] { typeof(double), forgeTypeIdType })
                    .Invoke(null, new[] { value, forgeUnitTypeId });
            };

            // Reads the parameter's unit through GetUnitTypeId instead of the DisplayUnitType
            // property used in the enum branch.
            _ConvertParameterFromInternalUnits = (value, parameter) =>
            {
                // ReSharper disable once PossibleNullReferenceException
                object displayUnitTypeId = typeof(Parameter).GetMethod("GetUnitTypeId").Invoke(parameter, Array.Empty<object>());
                return (double)typeof(UnitUtils).GetMethod("ConvertFromInternalUnits", new[] { typeof(double), forgeTypeIdType })
                    .Invoke(null, new[] { value, displayUnitTypeId });
            };

            _Convert = (value, sourceUnitTypeId, targetUnitTypeId) =>
            {
                object forgeTargetUnitTypeId = unitTypeIdType
                    .GetProperty(targetUnitTypeId.PropertyName).GetValue(null);
                return UnitUtils.Convert(value, (dynamic)sourceUnitTypeId, (dynamic)forgeTargetUnitTypeId);
            };

            _GetFormatOptions = (units, specTypeId) =>
            {
                object forgeSpecTypeId = specTypeIdType.GetProperty(specTypeId.PropertyName).GetValue(null);
                return ((dynamic)units).GetFormatOptions((dynamic)forgeSpecTypeId);
            };

            // Yields a ForgeTypeId boxed as object, so callers handle both branches through the
            // same object-typed result.
            _GetUnitTypeId = formatOptions =>
                ((dynamic)formatOptions)
                    .GetUnitTypeId(); // Вместо формата (FormatOptions.GetUnitTypeId) сразу возвращается тип (UnitTypeId)
        }
    }

    #endregion

    #region ПУБЛИЧНЫЕ МЕТОДЫ

    /// <summary>
    /// Конвертирует из внутренней в отображаемую.
    /// </summary>
    public static double ConvertFromInternalUnits(double value, ForgeTypeIdWrapper unitTypeId)
    {
        return _ConvertFromInternalUnits(value, unitTypeId);
    }

    /// <summary>
    /// Конвертирует из внутренней в отображаемую.
    /// </summary>
    public static double ConvertFromInternalUnits(double value, Parameter parameter)
    {
        return _ConvertParameterFromInternalUnits(value, parameter);
    }

    /// <summary>
    /// Конвертирует из одних единиц в другие.
    /// </summary>
    public static double Convert(double value, object currentUnitTypeId, ForgeTypeIdWrapper desiredUnitTypeId)
    {
        return _Convert(value, currentUnitTypeId, desiredUnitTypeId);
    }

    /// <summary>
    /// Возвращает формат (опция отображения проекта) для единиц.
    /// </summary>
    public static FormatOptions GetFormatOptionsWrapper(this Units units, ForgeTypeIdWrapper specTypeId)
    {
        // Extension method; the spec is resolved as a UnitType member or a SpecTypeId property
        // depending on which branch the static constructor chose.
        return _GetFormatOptions(units, specTypeId);
    }

    /// <summary>
    /// Возвращает единицы измерения для формата.
    /// </summary>
    public static object GetUnitTypeIdWrapper(this FormatOptions formatOptions)
    {
        return _GetUnitTypeId(formatOptions);
    }

    #endregion
}
