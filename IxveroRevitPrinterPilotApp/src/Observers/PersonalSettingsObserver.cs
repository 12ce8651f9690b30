/*
 * Watches personal-setting key/value changes and, for the Revit-to-Pilot settings key only,
 * deserializes the JSON value into Settings and passes it to the callback. Other keys and blank
 * values are ignored, and errors and completion do nothing.
 */
using System;
using System.Collections.Generic;

using Ixvero.RevitPrinter.PilotApp.ParametersSettings;

using Newtonsoft.Json;

namespace Ixvero.RevitPrinter.PilotApp.Observers
{
	internal class PersonalSettingsObserver : IObserver<KeyValuePair<string, string>>
	{
		#region Fields

		private readonly Action<Settings> _action;

		#endregion Fields

		#region Constructors

		public PersonalSettingsObserver(Action<Settings> action)
		{
			_action = action;
		}

		#endregion Constructors

		#region Methods

		#region Public

		public void OnCompleted()
		{
		}

		public void OnError(Exception error)
		{
		}

		public void OnNext(KeyValuePair<string, string> value)
		{
			if (value.Key != SettingsKey.RevitToPilotSettingsKey)
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(value.Value))
			{
				return;
			}
			// Malformed JSON throws from here; the JSON literal null passes a null Settings to the
			// action.
			_action.Invoke(JsonConvert.DeserializeObject<Settings>(value.Value));
		}

		#endregion Public

		#endregion Methods
	}
}
