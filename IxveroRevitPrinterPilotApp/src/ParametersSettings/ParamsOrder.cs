/*
 * Editable ordering of the twenty change-table columns for a list box. Items are labels of
 * "Параметр" plus a number. SelectedItem tracks the chosen label's index, and the Up and Down
 * commands move that item by one place. GetOrder strips the labels back to digit strings such as
 * "12".
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;

using Ixvero.RevitPrinter.UiLib;

namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	internal class ParamsOrder : ObservableCollection<string>
	{
		#region Fields

		#region Public

		/// <summary>
		/// Default order: columns 0, 4, 8, 12 and 16 first, then the rest in ascending order.
		/// </summary>
		public List<string> InitOrder = new List<string> { "Параметр0", "Параметр4", "Параметр8", "Параметр12", "Параметр16", "Параметр1", "Параметр2", "Параметр3", "Параметр5", "Параметр6", "Параметр7", "Параметр9", "Параметр10", "Параметр11", "Параметр13", "Параметр14", "Параметр15", "Параметр17", "Параметр18", "Параметр19" };

		#endregion Public

		#region Private

		private ICommand _downCommand;
		private string _selectedItem;
		private ICommand _upCommand;

		#endregion Private

		#endregion Fields

		#region Constructors

		public ParamsOrder()
		{
			foreach (string str in InitOrder)
			{
				this.Add(str);
			}
		}

		/// <summary>
		/// Keeps only the digits of each entry and re-adds the prefix, so "12" and "Параметр12"
		/// both become "Параметр12".
		/// </summary>
		internal ParamsOrder(IEnumerable<string> collection) : base(collection.Select(x => $"Параметр" + Regex.Replace(x, "[^\\d]", "")))
		{
		}

		#endregion Constructors

		#region Properties

		#region Public

		/// <summary>
		/// Enabled only when something is selected and it is not the last item.
		/// </summary>
		public ICommand DownCommand => _downCommand ??= new CommandLight(_ => MoveDown(), _ => (SelectedIndex >= 0 && SelectedIndex < Count - 1));

		public string SelectedItem
		{
			get => _selectedItem;
			set
			{
				_selectedItem = value;
				// IndexOf gives -1 for null or an item not in the list, which disables both
				// commands.
				SelectedIndex = IndexOf(value);
			}
		}

		public ICommand UpCommand => _upCommand ??= new CommandLight(_ => MoveUp(), _ => (SelectedIndex > 0));

		#endregion Public

		#region Private

		private int SelectedIndex
		{ get; set; }

		#endregion Private

		#endregion Properties

		#region Methods

		#region Public

		public List<string> GetOrder()
		{
			return this.ToList().ConvertAll(x => Regex.Replace(x, "[^\\d]", ""));
		}

		#endregion Public

		#region Private

		private void MoveDown()
		{
			// The arguments are read left to right, so with SelectedIndex at 3 this moves index 3
			// to 4 and the selection follows to 4.
			this.Move(SelectedIndex, ++SelectedIndex);
		}

		private void MoveUp()
		{
			// With SelectedIndex at 3, index 3 moves to 2 and the selection follows to 2.
			this.Move(SelectedIndex, --SelectedIndex);
		}

		#endregion Private

		#endregion Methods
	}
}
