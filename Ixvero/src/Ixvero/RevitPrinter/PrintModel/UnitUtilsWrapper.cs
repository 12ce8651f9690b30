/*
 * Gives the plugin one set of unit-conversion and format-option calls that work whether the loaded
 * Revit API exposes the enum-based unit types or the UnitTypeId/SpecTypeId classes. The static
 * constructor probes the API assembly by type name once and fills five readonly delegates with
 * either the legacy or the newer implementation. The public methods only forward to those
 * delegates. A ForgeTypeIdWrapper carries both spellings of a unit: LegacyName is looked up as an
 * enum field on the old path, and PropertyName as a static property on the new one.
 */
using System;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;

namespace Ixvero.RevitPrinter.PrintModel
{
    /// <summary>
    /// Простая обертка для UnitUtils, которая позволяет выполнить код независимо от
    /// версии Revit.
    /// </summary>
    static class UnitUtilsWrapper
    {
        static readonly Func<double, ForgeTypeIdWrapper, double> _ConvertFromInternalUnits;

        static readonly Func<double, Parameter, double> _ConvertFromInternalUnits2;

        static readonly Func<double, object, ForgeTypeIdWrapper, double> _Convert;

        static readonly Func<Autodesk.Revit.DB.Units, ForgeTypeIdWrapper, FormatOptions> _GetFormatOptions;

        static readonly Func<FormatOptions, object> _GetUnitTypeId;

        /// <summary>
        /// Инициализация всех методов
        /// </summary>
        static UnitUtilsWrapper()
        {
            // Assembly.GetType returns null for a name the loaded API lacks, and each branch below
            // uses only its own subset of these types.
            var unitTypeId = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.UnitTypeId");
            var unitTypeIdForge = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.ForgeTypeId");
            var specTypeId = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.SpecTypeId");
            var displayUnitType = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.DisplayUnitType");
            var unitType = typeof(UnitUtils).Assembly.GetType("Autodesk.Revit.DB.UnitType");

            if (unitTypeId == null) // нет UnitTypeId, значит старая версия Revit
            {
                _ConvertFromInternalUnits =
                    (value, a) =>
                    {
                        // LegacyName must match a DisplayUnitType field name. GetValue on a static
                        // enum field ignores its argument, and an unknown name makes GetField
                        // return null so this line throws.
                        var b = displayUnitType.GetField(a.LegacyName).GetValue(displayUnitType);
                        return (double)typeof(UnitUtils).GetMethod("ConvertFromInternalUnits").Invoke(null, new object[] { value, b });
                    };

                _ConvertFromInternalUnits2 =
                    (value, c) =>
                    {
                        var a = typeof(Parameter).GetProperty("DisplayUnitType").GetValue(c);
                        return (double)typeof(UnitUtils).GetMethod("ConvertFromInternalUnits").Invoke(null, new object[] { value, a });
                    };

                _Convert =
                    (value, currentUnitTypeId, desiredUnitTypeId) =>
                    {
                        var a = displayUnitType.GetField(desiredUnitTypeId.LegacyName).GetValue(displayUnitType);
                        // dynamic lets the runtime bind the UnitUtils.Convert overload that
                        // matches the actual argument types. currentUnitTypeId must therefore
                        // already be the unit type this API uses, such as the value returned by
                        // GetUnitTypeIdWrapper.
                        return UnitUtils.Convert(value, (dynamic)currentUnitTypeId, (dynamic)a);
                    };

                _GetFormatOptions =
                    (units, d) =>
                    {
                        var a = unitType.GetField(d.LegacyName).GetValue(unitType);
                        // On this path the spec is a UnitType enum value resolved from LegacyName,
                        // not a SpecTypeId.
                        return ((dynamic)units).GetFormatOptions((dynamic)a);
                    };

                _GetUnitTypeId =
                    formatOptions =>
                    {
                        // This returns the DisplayUnits value rather than a ForgeTypeId, which is
                        // why GetUnitTypeIdWrapper is typed dynamic.
                        return ((dynamic)formatOptions).DisplayUnits;
                    };

                // Returning here keeps the legacy delegates from being overwritten by the code
                // below, which would also dereference the null unitTypeId.
                return;
            }

            _ConvertFromInternalUnits =
                (value, unitTypeId2) =>
                {
                    var a = unitTypeId.GetProperty(unitTypeId2.PropertyName).GetValue(null);
                    // Passing the parameter types selects the overload that takes a ForgeTypeId. A
                    // name-only GetMethod throws AmbiguousMatchException when several overloads
                    // share the name.
                    return (double) typeof(UnitUtils).GetMethod("ConvertFromInternalUnits", new Type[] { typeof(double), unitTypeIdForge }).Invoke(null, new object[] { value, a });
                };

            _ConvertFromInternalUnits2 =
                (value, unitTypeId2) =>
                {
                    // Here the parameter's unit comes from its GetUnitTypeId method, whereas the
                    // legacy path reads a DisplayUnitType property.
                    var a = typeof(Parameter).GetMethod("GetUnitTypeId").Invoke(unitTypeId2, Array.Empty<object>());
                    return (double)typeof(UnitUtils).GetMethod("ConvertFromInternalUnits", new Type[] { typeof(double), unitTypeIdForge }).Invoke(null, new object[] { value, a });
                };

            _Convert =
                (value, sourceUnitTypeId, targetUnitTypeId) =>
                {
                    var a = unitTypeId.GetProperty(targetUnitTypeId.PropertyName).GetValue(null);
                    return UnitUtils.Convert(value, (dynamic)sourceUnitTypeId, (dynamic)a);
                };

            _GetFormatOptions =
                (units, specTypeId2) =>
                {
                    // PropertyName names a static property of SpecTypeId, and that property's
                    // value is the spec handed to Units.GetFormatOptions.
                    var a = specTypeId.GetProperty(specTypeId2.PropertyName).GetValue(null);
                    return ((dynamic)units).GetFormatOptions((dynamic)a);
                };

            _GetUnitTypeId =
                (formatOptions) =>
                {
                    return ((dynamic)formatOptions).GetUnitTypeId();
                };
        }

        /// <summary>
        /// Аналог Autodesk.Revit.DB.UnitUtils.ConvertFromInternalUnits()
        /// </summary>
        public static double ConvertFromInternalUnits(double value, ForgeTypeIdWrapper unitTypeId)
        {
            return _ConvertFromInternalUnits(value, unitTypeId);
        }

        /// <summary>
        /// Аналог Autodesk.Revit.DB.UnitUtils.ConvertFromInternalUnits()
        /// </summary>
        public static double ConvertFromInternalUnits(double value, Parameter parameter)
        {
            return _ConvertFromInternalUnits2(value, parameter);
        }

        /// <summary>
        /// Аналог Autodesk.Revit.DB.UnitUtils.Convert()
        /// </summary>
        public static double Convert(double value, dynamic currentUnitTypeId, ForgeTypeIdWrapper desiredUnitTypeId)
        {
            return _Convert(value, currentUnitTypeId, desiredUnitTypeId);
        }

        public static FormatOptions GetFormatOptionsWrapper(this Units units, ForgeTypeIdWrapper specTypeId)
        {
            return _GetFormatOptions(units, specTypeId);
        }

        public static dynamic GetUnitTypeIdWrapper(this FormatOptions formatOptions)
        {
            return _GetUnitTypeId(formatOptions);
        }
    }
}
