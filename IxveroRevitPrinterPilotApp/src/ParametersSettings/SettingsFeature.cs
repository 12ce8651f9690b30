/*
 * Exported Pilot settings page for the Revit-to-Pilot parameter map. Pilot hands over a value
 * provider through SetValueProvider. Each read of Editor builds a new user control whose view
 * model gets the provider stored at that moment. The page is keyed by the same constant the
 * settings observer filters on.
 */
using System.ComponentModel.Composition;
using System.Windows;

using Ixvero.RevitPrinter.PilotApp.ViewModels;

using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	[Export(typeof(ISettingsFeature))]
	internal class SettingsFeature : ISettingsFeature
	{
		#region Fields

		private ISettingValueProvider _settingValueProvider;

		#endregion Fields

		#region Properties

		FrameworkElement ISettingsFeature.Editor => new SettingsUserControl
		{
			DataContext = new ViewModel(_settingValueProvider)
		};

		string ISettingsFeature.Key => SettingsKey.RevitToPilotSettingsKey;

		string ISettingsFeature.Title
			=> "Карта параметров Ревит->Пилот";

		#endregion Properties

		#region Methods

		void ISettingsFeature.SetValueProvider(ISettingValueProvider settingValueProvider)
		{
			_settingValueProvider = settingValueProvider;
		}

		#endregion Methods
	}
}
