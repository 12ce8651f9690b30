/*
 * One fixed key, shared by the settings page and the settings observer, that identifies the
 * Revit-to-Pilot settings entry.
 */
namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	internal static class SettingsKey
	{
		#region Properties

		public static string RevitToPilotSettingsKey => "5A086669-D357-4689-A604-DF6446F4DE71";

		#endregion Properties
	}
}
