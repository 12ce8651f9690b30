/*
 * Plain container filled from the Revit-to-Pilot settings JSON: allowed types, the change block
 * and change table, column order as strings, mapping rules, DWG and storage save flags, and a file
 * name length.
 */
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	internal class Settings
	{
		#region Fields

		public List<AllowedType> AllowedTypes
		{ get; set; }

		public Changes Changes
		{ get; set; }

		public ChangesTable ChangesTable
		{ get; set; }

		public string ObjectType
		{ get; set; }

		public bool OverrideDwg
		{ get; set; }

		public List<string> ParamsOrder
		{ get; set; }

		public List<ParamToAttrRule> Rules
		{ get; set; }

		public bool SaveDwgUnderDate
		{ get; set; }

		public bool SaveOnStorage
		{ get; set; }

		public int StorageFileNameLength
		{ get; set; }

		#endregion Fields
	}
}
