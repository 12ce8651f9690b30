/*
 * Backs a sheet-selection window. It turns a parsed project into a checkable tree of folders and
 * sheets, filters that tree by search text, then prints the checked sheets, optionally exports DWG
 * and sends the trimmed project through the RPC client. SetSheets must run first, since it builds
 * the tree, fills the flat _allNodes list that commands, search and sending walk, and loads the
 * export options. OkCommand runs the whole send synchronously, then saves the chosen export option
 * and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.UiLib;
using Ui.SheetSelect;
using Ui.Tools;

namespace Ixvero.RevitPrinter.Ui.SheetSelect
{
    public class ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The two sentinel entries are placed at the front of ExportOptions and recognised later
        /// only by string equality with ExportOptionName.
        /// </summary>
        private const string DefaultExportOptionName = "<Добавить DWG>";
        private const string NoExportOptionName = "<Не экспортировать DWG>";
        /// <summary>
        /// Flat list of every folder, sheet and head node that InitNode creates. The bulk commands,
        /// search, DetectSheets and sending iterate it instead of recursing through Nodes.
        /// </summary>
        private readonly List<Node> _allNodes = new List<Node>();
        /// <summary>
        /// One source for the whole view model, shared by the cancel command, printing and DWG
        /// export. Once cancelled, it stays cancelled.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        private readonly bool isPdfAvailable;
        private readonly IUserSettingsStore userSettings;
        private readonly IPrintSheets printSheets;
        private readonly IExportDwg exportDwg;
        private readonly IRpcClient rpcClient;
        private ICommand _cancelOperationCommand;

        private ICommand _collapseAllCommand;
        private int _dwgComplete;
        private bool _dwgInProgress;
        private bool _executing;
        private string _executionStatus = "Публикация листов";
        private string _exportOptionName = NoExportOptionName;
        private ICommand _okCommand;
        private bool _notExecuting = true;
        private ProjectParseResponse _projectParseResponse;
        private string _searchText = string.Empty;
        private ICommand _selectAllCommand;
        private int _sheetsComplete;
        private bool _sheetsInProgress;
        private ICommand _unCollapseAllCommand;
        private ICommand _unSelectAllCommand;
        private readonly Window _window;
        private readonly ILoggerAdapter<ViewModel> logger;
        private bool isXps;
        private bool isPdf = true;

        public ViewModel(global::Ui.MainWindow window,
            IPrintSheets printSheets,
            IExportDwg exportDwg,
            IRpcClient rpcClient,
            IUserSettingsStore userSettings,
            ILoggerAdapter<ViewModel> logger)
        {
            _cts = new CancellationTokenSource();
            _window = window;
            this.printSheets = printSheets;
            this.exportDwg = exportDwg;
            this.rpcClient = rpcClient;
            this.userSettings = userSettings;
            this.logger = logger;

            // PDF output is offered only when both the "-h" and "-v" printer variants are
            // installed. Otherwise XPS is preselected and the PDF flag starts off.
            var printers = printSheets.GetAvailablePrinters();
            string clawPdfPrinterName = "clawPDF";
            isPdfAvailable = printers.Contains(clawPdfPrinterName + "-h") && printers.Contains(clawPdfPrinterName + "-v");
            isXps = !isPdfAvailable;
            isPdf = isPdfAvailable;
        }

        public ICommand CancelOperationCommand =>
            _cancelOperationCommand ?? (_cancelOperationCommand = new CommandLight(_ => { _cts.Cancel(); }));

        public ICommand CollapseAllCommand =>
            _collapseAllCommand ?? (_collapseAllCommand = new CommandLight(_ =>
            {
                foreach (var node in _allNodes)
                {
                    node.IsExpanded = false;
                }
            }));

        public int DwgComplete
        {
            get { return _dwgComplete; }
            set { SetField(ref _dwgComplete, value); }
        }

        public bool IsXps
        {
            get { return isXps; }
            set { SetField(ref isXps, value); }
        }

        public bool IsPdf
        {
            get { return isPdf; }
            set { SetField(ref isPdf, value); }
        }

        public bool DwgInProgress
        {
            get { return _dwgInProgress; }
            set { SetField(ref _dwgInProgress, value); }
        }

        public bool EnableDwg => true;

        public bool Executing
        {
            get { return _executing; }
            set { SetField(ref _executing, value); }
        }


        public string ExecutionStatus
        {
            get { return _executionStatus; }
            set { SetField(ref _executionStatus, value); }
        }

        public string ExportOptionName
        {
            get { return _exportOptionName; }
            set { SetField(ref _exportOptionName, value); }
        }

        public ObservableCollection<string> ExportOptions { get; set; }
        public ObservableCollection<Node> Nodes { get; set; }

        public bool NotExecuting
        {
            get { return _notExecuting; }
            set { SetField(ref _notExecuting, value); }
        }

        /// <summary>
        /// The window closes and the export option is saved even when nothing was sent, such as
        /// after an empty selection, a cancellation or a run with no successful prints.
        /// </summary>
        public ICommand OkCommand => _okCommand ?? (_okCommand = new CommandLight(_ =>
        {
            SendSheetsAndDwgToPilot();

            BeforeClose();

            _window.Close();
        }));


        public string SearchText
        {
            get { return _searchText; }
            // SearchByText first sets each node's visibility from its own title alone.
            // CheckIfEmpty then walks the tree bottom-up so that ancestors of matches reappear.
            // The field is assigned directly, so the change notification is raised on every set.
            set
            {
                _searchText = value;
                SearchByText(value);
                CheckIfEmpty(Nodes);
                NotifyPropertyChanged();
            }
        }

        public ICommand SelectAllCommand =>
            _selectAllCommand ?? (_selectAllCommand = new CommandLight(_ =>
            {
                foreach (var node in _allNodes)
                {
                    node.IsChecked = true;
                }
            }));

        public int SheetsComplete
        {
            get { return _sheetsComplete; }
            private set { SetField(ref _sheetsComplete, value); }
        }



        public bool SheetsInProgress
        {
            get { return _sheetsInProgress; }
            set { SetField(ref _sheetsInProgress, value); }
        }


        public ICommand UnCollapseAllCommand =>
            _unCollapseAllCommand ?? (_unCollapseAllCommand = new CommandLight(_ =>
            {
                foreach (var node in _allNodes)
                {
                    node.IsExpanded = true;
                }
            }));

        public ICommand UnSelectAllCommand =>
            _unSelectAllCommand ?? (_unSelectAllCommand = new CommandLight(_ =>
            {
                foreach (var node in _allNodes)
                {
                    node.IsChecked = false;
                }
            }));

        private static bool Contains(string source, string value)
        {
            // Culture-aware, case-insensitive substring test. An empty search value matches at
            // index 0, so clearing the search shows every node again.
            return CultureInfo.CurrentUICulture.CompareInfo.IndexOf(source, value, CompareOptions.IgnoreCase) >= 0;
        }

        private static void RemoveEmptyEntriesFromDictionary(Dictionary<string, string> parameters)
        {
            // The keys are copied to an array first, because removing entries while enumerating
            // the live Keys collection would throw.
            foreach (var key in parameters.Keys.ToArray())
            {
                if (string.IsNullOrWhiteSpace(parameters[key]))
                {
                    parameters.Remove(key);
                }
            }
        }

        /// <summary>
        /// Recurses into children before deciding a node's own state, so each parent sees its
        /// children's final visibility. Title-block nodes fall outside the switch and keep the
        /// visibility set by the search.
        /// </summary>
        private void CheckIfEmpty(IEnumerable<Node> childrenNodes)
        {
            foreach (Node childNode in childrenNodes)
            {
                if (childNode.SubNodes.Any())
                {
                    CheckIfEmpty(childNode.SubNodes);
                }

                switch (childNode.Type)
                {
                    // The head stays visible and expanded whatever the search matched.
                    case NodeType.Head:
                        childNode.IsExpanded = true;
                        childNode.IsVisible = true;
                        break;
                    case NodeType.Folder:
                        // A folder whose title alone matched still hides when none of its children
                        // is visible. For example, a search for "101" shows folder "Arch" only if
                        // a node under it contains "101".
                        bool hasVisibleSubNodes = childNode.SubNodes.Any(z => z.IsVisible);
                        childNode.IsVisible = hasVisibleSubNodes;
                        childNode.IsExpanded = hasVisibleSubNodes;
                        break;
                    case NodeType.Sheet:
                        // A sheet that matched by its own title reveals all its children. A sheet
                        // that did not match is shown only when one of its children matched.
                        if (childNode.IsVisible)
                        {
                            foreach (Node subNode in childNode.SubNodes)
                            {
                                subNode.IsVisible = true;
                            }
                        }
                        else
                        {
                            bool hasVisibleSheetSubNodes = childNode.SubNodes.Any(z => z.IsVisible);
                            childNode.IsVisible = hasVisibleSheetSubNodes;
                            childNode.IsExpanded = hasVisibleSheetSubNodes;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Any node that is some node's Parent is retyped as Sheet. InitNode sets Parent explicitly
        /// only on title-block nodes placed inside folders, so the innermost folder holding them
        /// becomes the Sheet node. This must run after InitNode.
        /// </summary>
        private void DetectSheets()
        {
            foreach (Node node in _allNodes)
            {
                if (node.Parent != null)
                {
                    node.Parent.Type = NodeType.Sheet;
                }
            }
        }

        private void ExportDwgAndFillParseResponse(ProjectParseResponse projectParseResponse, 
            IEnumerable<PrintedSheet> printedSheetResults)
        {
            if (ExportOptionName == NoExportOptionName)
            {
                return;
            }
            var tempDwgFolder = FilesManager.GetTempDwgFolderScopePath();
            logger.Info("Папка Dwg: {tempDwgFolder}", tempDwgFolder);

            // Choosing the default entry passes null as the option name, while any other entry is
            // passed through as written.
            exportDwg.Export(projectParseResponse,
                printedSheetResults,
                tempDwgFolder,
                ExportOptionName == DefaultExportOptionName ? null : ExportOptionName,
                _cts.Token);
        }

        /// <summary>
        /// Returns an empty list when there are no sheets; otherwise returns a list holding a
        /// single head node with the whole tree beneath it.
        /// </summary>
        private List<Node> InitNode(IEnumerable<SheetParseResponse> sheets)
        {
            List<Node> nodes = new List<Node>();
            if (!sheets.Any())
            {
                return nodes;
            }

            var node = new Node("Список листов", NodeType.Head, null) { IsExpanded = true };
            var sheetParseResponses = sheets.ToList();
            // Sorts by the last folder level first and the first level last; OrderBy is stable, so
            // the result is ordered by the whole folder path. A sheet without level i sorts first
            // at that level.
            for (int i = sheets.First().Folders.Count - 1; i > -1; i--)
            {
                sheetParseResponses = sheetParseResponses.OrderBy(x => x.Folders.ElementAtOrDefault(i)).ToList();
            }


            // Each sheet with folders walks its path from the head, reusing a child with the same
            // title or creating it. For example, sheets in ["A","B"] and ["A","C"] share one "A"
            // node with "B" and "C" under it.
            Node parent = node;
            foreach (var sheet in sheetParseResponses)
            {
                if (sheet.Folders.Count > 0)
                {
                    parent = node;
                    foreach (string folder in sheet.Folders)
                    {
                        if (parent.SubNodes.Any(z => z.Title == folder))
                        {
                            parent = parent.SubNodes.FirstOrDefault(z => z.Title == folder);
                        }
                        else
                        {
                            var folderNode = new Node(folder, NodeType.Folder, null);
                            parent.SubNodes.Add(folderNode);
                            _allNodes.Add(folderNode);
                            parent = folderNode;
                        }
                    }

                    var sheetNode = new Node(sheet.SheetNumber + ": " + sheet.SheetName, NodeType.TitleBlock, sheet) { Parent = parent };
                    _allNodes.Add(sheetNode);
                    parent.SubNodes.Add(sheetNode);
                }
                else
                {
                    // A sheet with no folders hangs directly under the head and gets no Parent, so
                    // DetectSheets leaves the head's type alone.
                    var sheetNode = new Node(sheet.SheetNumber + ": " + sheet.SheetName, NodeType.TitleBlock, sheet);
                    _allNodes.Add(sheetNode);
                    node.SubNodes.Add(sheetNode);
                }
            }

            // The head joins _allNodes last, so the bulk commands and search also reach it.
            _allNodes.Add(node);
            nodes.Add(node);
            return nodes;
        }
        private void SearchByText(string value)
        {
            foreach (Node node in _allNodes)
            {
                node.IsVisible = Contains(node.Title, value);
            }
        }

        private void SendSheetsAndDwgToPilot()
        {
            // This query is lazy, so each use below (Any, TrimProjectResponse and Print) re-reads
            // the current check marks.
            var titleBlockIdsToLeaveInResponse = _allNodes
                .Where(z => z.Type == NodeType.TitleBlock && z.IsChecked)
                .Select(z => z.Sheet.TitleBlockId);

            logger.Info("Вызов метода: ", nameof(SendSheetsAndDwgToPilot));
            // The temp folders are wiped before the empty-selection check, so even a send with
            // nothing checked clears them.
            FilesManager.DeleteFilesAndFoldersFromTemp();
            if (!titleBlockIdsToLeaveInResponse.Any())
            {
                logger.Info("sheets был пустой. Отмена выполнения");
                return;
            }

            // A fresh scope is set before the folder paths are requested, so the XPS and DWG paths
            // point into this session's scope.
            var currentScope = Guid.NewGuid();
            FilesManager.ScopeGuid = currentScope;
            var projectParseResponse = _projectParseResponse;
            TrimProjectResponse(projectParseResponse, titleBlockIdsToLeaveInResponse);
            logger.Info("Guid сессии {guid}", currentScope);

            var tempXpsFolder = FilesManager.GetTempXpsFolderScopePath();
            logger.Info("Папка для xps: {tempXpsFolder}", tempXpsFolder);

            SheetsInProgress = true;
            ExecutionStatus = "Статус: Печать листов ...";
            NotExecuting = false;
            Executing = true;
            logger.Info("Выполнение печати.");
            // The PDF printer is used only when PDF is both chosen and available; in every other
            // case the XPS printer name is passed.
            var printSheetsResult = printSheets.Print(
                isPdf && isPdfAvailable
                    ? "clawPDF"
                    : "Pilot XPS"
                ,
                tempXpsFolder,
                titleBlockIdsToLeaveInResponse,
                _cts.Token);
            SheetsInProgress = false;

            // A cancellation during printing stops here, before DWG export and sending.
            if (_cts.IsCancellationRequested)
            {
                return;
            }

            DwgInProgress = true;
            ExecutionStatus = "Статус: Экспорт DWG ...";
            // When printing reports Canceled, DWG export and the copying of printed paths are
            // skipped. Sending still goes ahead below if any sheet printed successfully.
            if (!printSheetsResult.Canceled)
            {
                logger.Info("Экспорт DWG");

                var printedSheetResults = printSheetsResult.PrintedSheets
                    .Where(x => x.IsSuccess == true);

                try
                {
                    // A cancelled export aborts the whole send. Any other exception leaves this
                    // method.
                    ExportDwgAndFillParseResponse(projectParseResponse, printedSheetResults);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                // Copies each successful print path onto the project sheet with the same
                // title-block id.
                foreach (var printedSheetResult in printedSheetResults.Where(x => x.IsSuccess == true))
                {
                    projectParseResponse.Sheets.First(x => x.TitleBlockId == printedSheetResult.TitleBlockId)
                        .PrintedPath = printedSheetResult.PrintedPath;
                }
            }

            DwgInProgress = false;
            ExecutionStatus = "Статус: Отправка в Пилот ...";

            // Nothing is sent unless at least one sheet printed successfully.
            if (!printSheetsResult.PrintedSheets.Any(x => x.IsSuccess == true))
            {
                return;
            }

            logger.Info("Отправка в Пилот");

            rpcClient.Send(projectParseResponse);
        }

        /// <summary>
        /// Drops unchecked sheets and removes blank-valued parameters from the project and from
        /// each remaining sheet. The list is changed in place and the result is then sent.
        /// </summary>
        private void TrimProjectResponse(ProjectParseResponse projectParseResponse, 
            IEnumerable<long> titleBlockIdsToLeaveInResponse)
        {
            RemoveEmptyEntriesFromDictionary(projectParseResponse.Parameters);

            projectParseResponse.Sheets.RemoveAll(x => !titleBlockIdsToLeaveInResponse.Contains(x.TitleBlockId));
            for (int index = 0; index < projectParseResponse.Sheets.Count; index++)
            {
                var sheetParseResponse = projectParseResponse.Sheets[index];
                RemoveEmptyEntriesFromDictionary(sheetParseResponse.SheetParameters);
                RemoveEmptyEntriesFromDictionary(sheetParseResponse.TitleBlockParameters);
            }
        }
        /// <summary>
        /// Only the export option is set on a fresh settings object before it is saved.
        /// </summary>
        public void BeforeClose()
        {
            var userSettings = new UserSettings();
            userSettings.ExportOption = ExportOptionName;
            this.userSettings.Save(userSettings);
        }
        /// <summary>
        /// Inserts the two sentinel entries into the caller's list, giving the order "do not
        /// export", default, then the given names. A saved option missing from that list leaves
        /// ExportOptionName at its initial "do not export" value.
        /// </summary>
        public void SetSheets(ProjectParseResponse projectParseResponse, IList<string> allExportOptionsNames)
        {
            var settings = userSettings.Load();
            _projectParseResponse = projectParseResponse;
            List<SheetParseResponse> sheets = _projectParseResponse.Sheets;
            var list = InitNode(sheets);

            Nodes = new ObservableCollection<Node>(list);
            DetectSheets();

            allExportOptionsNames.Insert(0, DefaultExportOptionName);
            allExportOptionsNames.Insert(0, NoExportOptionName);
            ExportOptions = new ObservableCollection<string>(allExportOptionsNames);
            if (!ExportOptions.Contains(settings.ExportOption))
            {
                settings.ExportOption = ExportOptions.First();
            }
            else
            {
                ExportOptionName = settings.ExportOption;
            }

            NotExecuting = true;
        }
    }
}
