/*
 * One mapping rule from a Revit parameter to a Pilot attribute. ParamSource names where the
 * parameter lives: one of three fixed labels, defaulting to project info. GetValue looks ParamName
 * up in the matching dictionary of a SheetParseResponse and keeps the result in Cache. Rules load
 * from a JSON list and can be copied under another parameter name.
 */
using System.Collections.Generic;

using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.PilotApp.Extensions;
using Ixvero.RevitPrinter.UiLib;

using Newtonsoft.Json;

namespace Ixvero.RevitPrinter.PilotApp.ParametersSettings
{
	public class ParamToAttrRule : NotifyPropertyChangedBase
	{
		#region Fields

		#region Public

		/// <summary>
		/// GetValue compares sources by exact string match, so stored rules must carry these labels
		/// verbatim.
		/// </summary>
		public const string ProjectInfo = "Информация о проекте";
		public const string Sheet = "Лист";
		public const string TitleBlock = "Основная надпись";

		#region Properties

		/// <summary>
		/// Builds a new list on each access.
		/// </summary>
		public static IReadOnlyList<string> ParamSources => new List<string> { ProjectInfo, Sheet, TitleBlock };

		public string AttrName
		{
			get { return _attrName; }
			set { SetField(ref _attrName, value); }
		}

		/// <summary>
		/// Plain auto-property with no change notification; it holds the last GetValue result.
		/// </summary>
		public string Cache
		{ get; set; }

		public string Format
		{
			get { return _format; }
			set { SetField(ref _format, value); }
		}
		public bool IsChange
		{
			get { return _isChange; }
			set { SetField(ref _isChange, value); }
		}

		public string ParamName
		{
			get { return _paramName; }
			set { SetField(ref _paramName, value); }
		}

		public string ParamSource
		{
			get { return _paramSource; }
			set { SetField(ref _paramSource, value); }
		}

		#endregion Properties

		#endregion Public

		#region Private

		private string _attrName;
		private string _format;
		private bool _isChange;
		private string _paramName;
		private string _paramSource = ProjectInfo;

		#endregion Private

		#endregion Fields

		#region Methods

		#region Public

		public static List<ParamToAttrRule> DeserializeJson(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				// Blank input becomes the JSON literal null, so the method returns null instead of
				// throwing.
				value = "null";
			}
			return JsonConvert.DeserializeObject<List<ParamToAttrRule>>(value);
		}

		public ParamToAttrRule Clone(string newParamName)
		{
			// Cache is not copied; the clone has none until GetValue runs on it.
			return new ParamToAttrRule { ParamSource = this.ParamSource, ParamName = newParamName, AttrName = this.AttrName, Format = this.Format, IsChange = this.IsChange };
		}

		public string GetValue(SheetParseResponse sheet)
		{
			// A source matching none of the three labels leaves Cache at its previous value, which
			// is then returned; a missing parameter gives null, and a null ParamName is looked up
			// as "".
			if (ParamSource == ProjectInfo)
				Cache = sheet.Project.Parameters.GetValueOrDefault(ParamName ?? "");
			else if (ParamSource == Sheet)
				Cache = sheet.SheetParameters.GetValueOrDefault(ParamName ?? "");
			else if (ParamSource == TitleBlock)
				Cache = sheet.TitleBlockParameters.GetValueOrDefault(ParamName ?? "");

			return Cache;
		}

		#endregion Public

		#endregion Methods
	}
}
