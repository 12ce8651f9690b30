/*
 * Adds the plugin's ribbon entry when Revit starts. It finds or creates the tab and the panel,
 * finds or creates a pulldown button, and adds a push button that runs the ShowDialog command from
 * this assembly. Each helper reuses an item that already exists instead of creating a duplicate.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Ixvero.RevitPrinter.RevitApp
{
    public class RevitStartup : IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            var thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            var startupAssemblyLocation = thisAssembly.Location;


            RibbonPanel panel = GetRibbonPanel(application, "Ixvero", "Печать");
            PulldownButton pulldownButton = GetPulldownButton(panel, "ixvero_revit_print", thisAssembly);

            // Revit loads the command from an assembly path and a full class name, so both must
            // point at ShowDialog in this same assembly.
            PushButtonData buttonSettings = new PushButtonData(
                "title_block_print_to_pilot",
                "Печать в Pilot",
                startupAssemblyLocation,
                typeof(ShowDialog).FullName)
            {
                Image = Resources.Images.PrintToPilot16Image,
                LargeImage = Resources.Images.PrintToPilot32Image,
            };

            pulldownButton.AddPushButton(buttonSettings);
            return Result.Succeeded;
        }
        PulldownButton GetPulldownButton(RibbonPanel panel, string buttonName, System.Reflection.Assembly assembly)
        {
            // Existing items are matched by internal name. A newly created pulldown shows this
            // assembly's version as its tooltip.
            PulldownButton? pulldownButton = panel.GetItems().FirstOrDefault(x => x.Name == buttonName) as PulldownButton;
            if (pulldownButton != null)
                return pulldownButton;

            var pulldownButtonData = new PulldownButtonData(buttonName, "Печать")
            {
                ToolTip = assembly.GetName().Version.ToString(),
                Image = Resources.Images.Print16Image,
                LargeImage = Resources.Images.Print32Image,
            };
            return panel.AddItem(pulldownButtonData) as PulldownButton;
        }
        RibbonPanel GetRibbonPanel(UIControlledApplication app, string tabName, string panelName)
        {
            try
            {
                // CreateRibbonTab throws when the tab already exists. That exception is swallowed
                // so the existing tab is reused.
                app.CreateRibbonTab(tabName);
            }
            catch
            {

            }

            try
            {
                return app.CreateRibbonPanel(
                    tabName,
                    panelName
                );
            }
            catch
            {
                // Panel creation throws when the tab already has a panel of that name, so the
                // existing panel is looked up by name instead.
                return app.GetRibbonPanels(tabName).First(x => x.Name == panelName);
            }
        }
    }
}
