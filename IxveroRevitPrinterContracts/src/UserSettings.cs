/*
 * Holds the chosen export option, which defaults to an empty string rather than null.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public class UserSettings
    {
        public string ExportOption { get; set; } = "";
    }
}
