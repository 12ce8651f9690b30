/*
 * Sheet data serialized with Newtonsoft; ToJson writes every public property except the ignored
 * project back-reference and folder list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public class SheetParseResponse
    {
        public string PrintedPath { get; set; }

        /// <summary>
        /// Ignored so that serializing a sheet does not pull in its whole project.
        /// </summary>
        [JsonIgnore]
        public ProjectParseResponse Project { get; set; }
        public string SheetName { get; set; }
        public string SheetNumber { get; set; }
        public long TitleBlockId { get; set; }

        [JsonIgnore]
        public List<string> Folders { get; set; } = new List<string>();

        public string DwgPath { get; set; }

        public string ToJson() => JsonConvert.SerializeObject(this);
        /// <summary>
        /// Both dictionaries start empty, so JSON shows {} rather than null unless they are
        /// replaced.
        /// </summary>
        public Dictionary<string, string> SheetParameters { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TitleBlockParameters { get; set; } = new Dictionary<string, string>();
    }
}
