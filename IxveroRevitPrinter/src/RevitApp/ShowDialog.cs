/*
 * Runs as the Revit command behind the ribbon button. Each run builds a new service container with
 * the window services plus Revit-bound printing, DWG export and Pilot client types, and logs a
 * boot snapshot. It then parses the active document's title blocks and export setup names, shows
 * the sheet window modally, and returns Succeeded.
 */
using Ixvero.RevitPrinter.PrintModel;
using Autodesk.Revit.Attributes;
using Microsoft.Extensions.DependencyInjection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.App;
using Microsoft.Extensions.Logging;
using System;

namespace Ixvero.RevitPrinter.RevitApp
{
    [Transaction(TransactionMode.Manual)]
    class ShowDialog : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Startup startup = new();
            startup.ConfigureServices((services) =>
            {
                // RevitContext is registered as an instance, so every service resolved in this run
                // shares this command's data.
                services.AddSingleton<RevitContext>(new RevitContext(commandData));
                services.AddTransient<IPrintSheets, PrintSheets>();
                services.AddTransient<IExportDwg, ExportDwg>();
                services.AddTransient<IRpcClient, WcfWrapper>();
                services.AddTransient<IPilotPicker, PilotPicker>();
                services.AddTransient<RpcClient.PilotHttpClient>();
            }, true);
            IServiceProvider serviceProvider = startup.Configure();
            App.BootSnapshot.LogStartup(serviceProvider.GetRequiredService<ILogger<ShowDialog>>());

            var app = commandData.Application;
            var document = app.ActiveUIDocument.Document;
            ProjectParseResponse sheets = new SheetsParser(document).ParseTitleBlocks();

            IList<string> predefinedSettingsList = BaseExportOptions.GetPredefinedSetupNames(document);

            var uiApi = serviceProvider.GetService<UiApi>();
            // UiApi resolves only when window services were registered; otherwise the null check
            // skips the dialog.
            uiApi?.ShowDialog(sheets, predefinedSettingsList);

            return Result.Succeeded;
        }
    }
}
