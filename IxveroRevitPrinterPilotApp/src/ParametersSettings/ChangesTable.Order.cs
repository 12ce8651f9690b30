using System.Collections.Generic;
using System.Linq;

using Ixvero.RevitPrinter.Contracts;

namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	public partial class ChangesTable
	{
		#region Methods

		#region Private

		/// <summary>
		/// Orders the rows by the whole-number sheet value of the parameter named in the given
		/// column; a blank or missing value counts as int.MinValue. The sort is stable, so equal rows
		/// keep their order.
		/// </summary>
		private IEnumerable<ChangeRow> OrderByNumber(IEnumerable<ChangeRow> rows, int column, SheetParseResponse sheet)
		{
			return rows.OrderBy(row => int.Parse(GetValueOrMinInt(row.GetAsList()[column], sheet)));
		}

		#endregion Private

		#endregion Methods
	}
}
