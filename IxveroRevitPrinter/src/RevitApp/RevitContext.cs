/*
 * Holds the command data for one Revit command run. Doc looks up the active document on every read
 * instead of caching it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Ixvero.RevitPrinter.RevitApp
{
    public class RevitContext
    {
        public RevitContext(ExternalCommandData commandData)
        {
            CommandData = commandData;
        }

        public ExternalCommandData CommandData { get; }
        public Document Doc => CommandData.Application.ActiveUIDocument.Document;
    }
}
