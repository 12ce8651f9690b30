// Plain stand-in for the Revit API's UI side (Autodesk.Revit.UI, .Attributes), written from the
// add-in's calls only: ribbon objects that record what is added, command data over a document,
// and a TaskDialog that answers without a user: with its default button unless told otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual,
        ReadOnly,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) => Mode = mode;

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ElementSet
    {
    }

    public class UIDocument
    {
        public UIDocument(Document document) => Document = document;

        public Document Document { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument) => ActiveUIDocument = activeUIDocument;

        public UIDocument ActiveUIDocument { get; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) => Application = application;

        public UIApplication Application { get; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; }

        public string ToolTip { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name, text)
        {
        }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text)
        {
        }
    }

    public class RibbonItem
    {
        internal RibbonItem(RibbonItemData data) => Data = data;

        internal RibbonItemData Data { get; }

        public string Name => Data.Name;
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data)
        {
        }
    }

    public class PulldownButton : RibbonItem
    {
        internal PulldownButton(PulldownButtonData data) : base(data)
        {
        }

        internal List<PushButton> Buttons { get; } = new List<PushButton>();

        public PushButton AddPushButton(PushButtonData data)
        {
            var button = new PushButton(data);
            Buttons.Add(button);
            return button;
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name) => Name = name;

        public string Name { get; }

        public IList<RibbonItem> GetItems() => _items.ToList();

        public RibbonItem AddItem(RibbonItemData data)
        {
            RibbonItem item = data switch
            {
                PushButtonData push => new PushButton(push),
                PulldownButtonData pulldown => new PulldownButton(pulldown),
                _ => throw new ArgumentException("Unknown ribbon item.", nameof(data)),
            };
            _items.Add(item);
            return item;
        }
    }

    public class UIControlledApplication
    {
        /// <summary>The tabs and their panels, for the host to show what was added.</summary>
        internal Dictionary<string, List<RibbonPanel>> Tabs { get; } = new Dictionary<string, List<RibbonPanel>>();

        public void CreateRibbonTab(string tabName)
        {
            if (Tabs.ContainsKey(tabName))
            {
                throw new ArgumentException("The tab already exists.", nameof(tabName));
            }

            Tabs[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (GetRibbonPanels(tabName).Any(p => p.Name == panelName))
            {
                throw new ArgumentException("The panel already exists.", nameof(panelName));
            }

            var panel = new RibbonPanel(panelName);
            Tabs[tabName].Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => Tabs[tabName].ToList();
    }

    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Retry = 16,
        Close = 32,
    }

    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Retry = 4,
        Yes = 6,
        No = 7,
        Close = 8,
    }

    public enum TaskDialogIcon
    {
        TaskDialogIconNone,
        TaskDialogIconWarning,
        TaskDialogIconError,
        TaskDialogIconInformation,
        TaskDialogIconShield,
    }

    public class TaskDialog : IDisposable
    {
        public TaskDialog(string title) => Title = title;

        /// <summary>Answers each dialog in place of a user; a host or test may set another answer.</summary>
        public static Func<TaskDialog, TaskDialogResult> Answer { get; set; } = dialog => dialog.DefaultButton;

        public string Title { get; }

        public string MainInstruction { get; set; }

        public string MainContent { get; set; }

        public bool AllowCancellation { get; set; }

        public string ExtraCheckBoxText { get; set; }

        public TaskDialogCommonButtons CommonButtons { get; set; }

        public TaskDialogResult DefaultButton { get; set; }

        public TaskDialogIcon MainIcon { get; set; }

        public TaskDialogResult Show()
        {
            var result = Answer(this);
            Console.WriteLine($"{Title}: {MainInstruction} {MainContent} -> {result}");
            return result;
        }

        /// <summary>
        /// This is always false in this stub, since no user ticks the box. In Revit it tells
        /// whether the user checked the extra check box.
        /// </summary>
        public bool WasExtraCheckBoxChecked() => false;

        public void Dispose()
        {
        }
    }
}
