/*
 * List of change rows that picks the latest filled change for a sheet. GetLatestNotEmptyChange
 * drops rows whose cells are all blank, then finds the first row none of whose cells names a
 * non-blank sheet parameter; the row before it is the answer. If every row has a value on the
 * sheet, rows are reordered column by column and the last one is returned.
 */
using System.Collections.Generic;
using System.Linq;

using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.PilotApp.Extensions;

namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	public partial class ChangesTable : List<ChangeRow>
	{
		#region Constructors

		public ChangesTable(IEnumerable<ChangeRow> collection) : base(collection)
		{
		}

		#endregion Constructors

		#region Methods

		#region Internal

		internal ChangeRow GetLatestNotEmptyChange(SheetParseResponse sheet, List<string> order)
		{
			// Changes the table itself: all-blank rows are removed for good, not just skipped.
			RemoveAll(changeRow => changeRow.GetAsList().TrueForAll(param => string.IsNullOrWhiteSpace(param)));

			// An empty table, or one with only blank rows, gives null.
			if (Count == 0)
			{
				return null;
			}

			// Each cell is used as a sheet parameter key, with null mapped to "" because
			// Dictionary rejects null keys.
			int last = FindIndex(changeRow =>
				changeRow.GetAsList().TrueForAll(changeParam =>
					string.IsNullOrWhiteSpace((sheet.SheetParameters.GetValueOrDefault(changeParam ?? "")))));

			if (last != -1)
			{
				// For rows A, B and C where C is the first row with nothing on the sheet, last is
				// 2 and B is returned; if A is already empty on the sheet, no change applies and
				// null is returned.
				if (last == 0)
				{
					return null;
				}
				else
				{
					return this[last - 1];
				}
			}

			IEnumerable<ChangeRow> orderedChanges = this;
			// order holds digit strings such as "0" or "12"; int.Parse throws on anything else.
			// Columns are fed to OrderByNumber from the last entry to the first.
			foreach (int column in order.Select(int.Parse).Reverse())
			{
				orderedChanges = OrderByNumber(orderedChanges, column, sheet);
			}
			return orderedChanges.Last();
		}

		#endregion Internal

		#region Private

		/// <summary>
		/// Returns the sheet value for a cell key, or the text of int.MinValue when the value is
		/// missing or blank, which is below every other int once parsed.
		/// </summary>
		private string GetValueOrMinInt(string key, SheetParseResponse sheet)
		{
			string value = sheet.SheetParameters.GetValueOrDefault(key ?? "");
			if (!string.IsNullOrWhiteSpace(value))
			{
				return value;
			}
			return int.MinValue.ToString();
		}

		#endregion Private

		#endregion Methods
	}
}
