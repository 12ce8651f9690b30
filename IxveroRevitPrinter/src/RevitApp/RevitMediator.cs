/*
 * Declares a mediator whose constructor takes Revit command arguments, and a manual-transaction
 * PrintCurrentView class. The bodies shown do nothing, except Execute, which returns
 * Result.Succeeded.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Ixvero.RevitPrinter.RevitApp
{
    public class RevitMediator
    {
        /// <param name="commandData">Данные для работы в Revit</param>
        public RevitMediator(ExternalCommandData commandData, ref string message, ElementSet elements)
        {

        }

        public void PrintCurrentView()
        {

        }
    }

    [Transaction(TransactionMode.Manual)]
    public class PrintCurrentView
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Result.Succeeded;
        }
    }

}
