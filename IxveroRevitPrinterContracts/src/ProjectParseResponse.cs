/*
 * Holds a parsed project's file path, name-value parameters and sheets, which start empty rather
 * than null, and writes the whole object as JSON through Json.NET.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.Contracts
{
    public class ProjectParseResponse
    {
        public string FilePath { get; set; }
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
        public List<SheetParseResponse> Sheets { get; set; } = new List<SheetParseResponse>();

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
