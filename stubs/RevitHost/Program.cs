// Stand-in for Revit starting the add-in, as there is no Revit here: reads the add-in's .addin
// manifest, loads the assembly it names, calls the application's OnStartup, prints what the ribbon
// received, then runs the push button's command on a small stand-in document. Exceptions are left
// to show (under Mono the run stops where WPF begins).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var manifest = Path.GetFullPath(args.Length > 0 ? args[0] : "IxveroRevitPrinter.addin");
            var addIn = XDocument.Load(manifest).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            var assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(manifest), (string)addIn.Element("Assembly")));
            var application = (IExternalApplication)Activator.CreateInstance(assembly.GetType((string)addIn.Element("FullClassName"), true));

            Console.WriteLine($"{manifest}: {application.GetType().FullName} from {assembly.Location}");
            var ribbon = new UIControlledApplication();
            Console.WriteLine($"OnStartup: {application.OnStartup(ribbon)}");
            var className = ShowRibbon(ribbon);

            var command = (IExternalCommand)Activator.CreateInstance(assembly.GetType(className, true));
            string message = null;
            var data = new ExternalCommandData(new UIApplication(new UIDocument(SampleDocument())));
            Console.WriteLine($"{className}: {command.Execute(data, ref message, new ElementSet())} {message}");
            application.OnShutdown(ribbon);
        }

        /// <summary>Prints the tabs, panels and buttons added; returns the push button's command class.</summary>
        private static string ShowRibbon(UIControlledApplication ribbon)
        {
            string className = null;
            foreach (var tab in ribbon.Tabs)
            {
                foreach (var panel in tab.Value)
                {
                    foreach (var item in panel.GetItems())
                    {
                        Console.WriteLine($"{tab.Key} / {panel.Name} / {item.Data.Text}");
                        foreach (var button in (item as PulldownButton)?.Buttons ?? new List<PushButton>())
                        {
                            var data = (PushButtonData)button.Data;
                            className = data.ClassName;
                            Console.WriteLine($"{tab.Key} / {panel.Name} / {item.Data.Text} / {data.Text} -> {className}");
                        }
                    }
                }
            }

            return className;
        }

        /// <summary>Three sheets in two browser folders, one of them with two title blocks.</summary>
        private static Document SampleDocument()
        {
            var doc = new Document("Пример.rvt", dwgSetupNames: new[] { "Стандарт" });
            new ProjectInfo(doc, 1, new Parameter("Стадия", "П"), new Parameter("Шифр", "П-01"));
            var sheets = new[]
            {
                new ViewSheet(doc, 11, "АР-1", "План 1 этажа", new[] { "АР" }, new Parameter("Разработал", "Иванов")),
                new ViewSheet(doc, 12, "АР-2", "Разрез 1-1", new[] { "АР" }),
                new ViewSheet(doc, 13, "КР-1", "Схема фундаментов", new[] { "КР" }),
            };
            var id = 100;
            foreach (var (sheet, width, height) in new[] { (sheets[0], 420, 297), (sheets[0], 210, 297), (sheets[1], 210, 297), (sheets[2], 297, 420) })
            {
                var x = id % 2 * 2.0;
                new FamilyInstance(doc, ++id, "Основная надпись", sheet,
                    new BoundingBoxXYZ { Min = new XYZ(x, 0, 0), Max = new XYZ(x + width / 304.8, height / 304.8, 0) },
                    new Parameter("Номер листа", sheet.SheetNumber, BuiltInParameter.SHEET_NUMBER),
                    new Parameter("Ширина", width / 304.8, BuiltInParameter.SHEET_WIDTH),
                    new Parameter("Высота", height / 304.8, BuiltInParameter.SHEET_HEIGHT));
            }

            return doc;
        }
    }
}
