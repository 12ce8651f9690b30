/*
 * Pairs a current unit or spec property name with its legacy name, and exposes shared static pairs
 * for millimeters, fractional inches and length for the unit conversion helpers to consume.
 */
namespace Ixvero.RevitPrinter.PrintModel;

internal class ForgeTypeIdWrapper
{
    public string PropertyName;
    public string LegacyName;
}

internal class UnitTypeIdWrapper
{
    public static ForgeTypeIdWrapper Millimeters = new ForgeTypeIdWrapper() { PropertyName = "Millimeters", LegacyName = "DUT_MILLIMETERS" };
    public static ForgeTypeIdWrapper FractionalInches = new ForgeTypeIdWrapper() { PropertyName = "FractionalInches", LegacyName = "DUT_FRACTIONAL_INCHES" };
}

internal class SpecTypeIdWrapper
{
    public static ForgeTypeIdWrapper Length = new ForgeTypeIdWrapper() { PropertyName = "Length", LegacyName = "UT_Length" };
}
