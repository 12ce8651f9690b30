// Plain stand-in for the Revit API's units (Autodesk.Revit.DB), written from the add-in's calls
// only: lengths are stored in feet, Revit's internal unit, and convert for real.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        internal ForgeTypeId(string typeId, double perFoot)
        {
            TypeId = typeId;
            PerFoot = perFoot;
        }

        public string TypeId { get; }

        /// <summary>How many of this unit make one foot.</summary>
        internal double PerFoot { get; }

        public bool Equals(ForgeTypeId other) => other?.TypeId == TypeId;

        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);

        public override int GetHashCode() => TypeId.GetHashCode();
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("autodesk.unit.unit:feet", 1);

        public static ForgeTypeId FractionalInches { get; } = new ForgeTypeId("autodesk.unit.unit:fractionalInches", 12);

        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters", 304.8);
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length", 1);
    }

    public static class UnitUtils
    {
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * unitTypeId.PerFoot;

        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId)
            => value / currentUnitTypeId.PerFoot * desiredUnitTypeId.PerFoot;
    }

    public class FormatOptions
    {
        private readonly ForgeTypeId _unitTypeId;

        internal FormatOptions(ForgeTypeId unitTypeId) => _unitTypeId = unitTypeId;

        public ForgeTypeId GetUnitTypeId() => _unitTypeId;
    }

    public class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> _formatOptions = new Dictionary<ForgeTypeId, FormatOptions>();

        internal Units(ForgeTypeId lengthUnit) => _formatOptions[SpecTypeId.Length] = new FormatOptions(lengthUnit);

        /// <summary>
        /// Only the length spec is held, so any other spec throws KeyNotFoundException in this
        /// stub. In Revit, format options are given for any spec.
        /// </summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => _formatOptions[specTypeId];
    }
}
