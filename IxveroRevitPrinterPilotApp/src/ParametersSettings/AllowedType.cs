/*
 * Bindable holder of one type name, kept in Settings.AllowedTypes; its setter routes through the
 * base class SetField.
 */
namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	internal class AllowedType : RevitPrinter.UiLib.NotifyPropertyChangedBase
	{
		#region Fields

		#region Public

		#region Properties

		public string Type
		{
			get { return _type; }
			set { SetField(ref _type, value); }
		}

		#endregion Properties

		#endregion Public

		#region Private

		private string _type;

		#endregion Private

		#endregion Fields
	}
}
