/*
 * One row of the change table: twenty bindable string cells, Param0 to Param19, each set through
 * the base class SetField. GetAsList flattens them in numeric order. ChangesTable uses that list
 * to test whether a row is blank and to use each cell as a sheet parameter key.
 */
using System.Collections.Generic;

using Ixvero.RevitPrinter.UiLib;

namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	public class ChangeRow : NotifyPropertyChangedBase
	{
		#region Fields

		#region Public

		#region Properties

		/// <summary>
		/// Properties are declared in text order (Param1, Param10, Param11 and so on, then Param2),
		/// not numeric order; only GetAsList fixes the numeric sequence, so declaration order
		/// carries no meaning.
		/// </summary>
		public string Param0
		{
			get => _param0;
			set => SetField(ref _param0, value);
		}

		public string Param1
		{
			get => _param1;
			set => SetField(ref _param1, value);
		}

		public string Param10
		{
			get => _param10;
			set => SetField(ref _param10, value);
		}

		public string Param11
		{
			get => _param11;
			set => SetField(ref _param11, value);
		}

		public string Param12
		{
			get => _param12;
			set => SetField(ref _param12, value);
		}

		public string Param13
		{
			get => _param13;
			set => SetField(ref _param13, value);
		}

		public string Param14
		{
			get => _param14;
			set => SetField(ref _param14, value);
		}

		public string Param15
		{
			get => _param15;
			set => SetField(ref _param15, value);
		}

		public string Param16
		{
			get => _param16;
			set => SetField(ref _param16, value);
		}

		public string Param17
		{
			get => _param17;
			set => SetField(ref _param17, value);
		}

		public string Param18
		{
			get => _param18;
			set => SetField(ref _param18, value);
		}

		public string Param19
		{
			get => _param19;
			set => SetField(ref _param19, value);
		}

		public string Param2
		{
			get => _param2;
			set => SetField(ref _param2, value);
		}

		public string Param3
		{
			get => _param3;
			set => SetField(ref _param3, value);
		}

		public string Param4
		{
			get => _param4;
			set => SetField(ref _param4, value);
		}

		public string Param5
		{
			get => _param5;
			set => SetField(ref _param5, value);
		}

		public string Param6
		{
			get => _param6;
			set => SetField(ref _param6, value);
		}

		public string Param7
		{
			get => _param7;
			set => SetField(ref _param7, value);
		}

		public string Param8
		{
			get => _param8;
			set => SetField(ref _param8, value);
		}

		public string Param9
		{
			get => _param9;
			set => SetField(ref _param9, value);
		}

		#endregion Properties

		#endregion Public

		#region Private

		/// <summary>
		/// Backing fields, one per property; each stays null until set, and callers treat null
		/// cells like blank ones.
		/// </summary>
		private string _param0;
		private string _param1;
		private string _param10;
		private string _param11;
		private string _param12;
		private string _param13;
		private string _param14;
		private string _param15;
		private string _param16;
		private string _param17;
		private string _param18;
		private string _param19;
		private string _param2;
		private string _param3;
		private string _param4;
		private string _param5;
		private string _param6;
		private string _param7;
		private string _param8;
		private string _param9;

		#endregion Private

		#endregion Fields

		#region Methods

		#region Public

		/// <summary>
		/// Builds a new list on every call with exactly 20 entries, nulls included, where index i
		/// holds Param{i}: for example index 10 is Param10, not the fourth declared property.
		/// TrueForAll over this list therefore checks every cell. Editing the list or its items
		/// does not change the row.
		/// </summary>
		public List<string> GetAsList()
		{
			// Order matters only where a caller reads by position; checks over all cells give the
			// same result in any order.
			return new List<string>
					{
						Param0,
						Param1,
						Param2,
						Param3,
						Param4,
						Param5,
						Param6,
						Param7,
						Param8,
						Param9,
						Param10,
						Param11,
						Param12,
						Param13,
						Param14,
						Param15,
						Param16,
						Param17,
						Param18,
						Param19,
					};
		}

		#endregion Public

		#endregion Methods
	}
}
