/*
 * Bindable record for the change block of the settings: a byte Amount, so 0 to 255, an Attribute
 * name and a Lead string, each set through SetField. Settings.Changes holds one and is filled from
 * the settings JSON.
 */
namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	internal class Changes : RevitPrinter.UiLib.NotifyPropertyChangedBase
	{
		#region Fields

		#region Public

		#region Properties

		public byte Amount
		{
			get { return _amount; }
			set { SetField(ref _amount, value); }
		}

		public string Attribute
		{
			get { return _attribute; }
			set { SetField(ref _attribute, value); }
		}

		public string Lead
		{
			get { return _lead; }
			set { SetField(ref _lead, value); }
		}

		#endregion Properties

		#endregion Public

		#region Private

		private byte _amount;
		private string _attribute;
		private string _lead;

		#endregion Private

		#endregion Fields
	}
}
