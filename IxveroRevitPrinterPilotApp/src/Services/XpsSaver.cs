/*
 * Stores the sheets of a parsed Revit print response as documents in Pilot. The user must first
 * pass a license check and then pick a parent folder of an allowed type. ParsePrintResponse runs
 * on the UI dispatcher and can upload the sheets' DWG files to a Storage directory. For each
 * compatible document type and each sheet, it reuses an editable object with the same title block
 * id or creates one, then fills attributes from rules, records a change snapshot, adds a graphic
 * layer and links the DWG. The constructor subscribes to personal settings, and SetExtSettings
 * copies them into shared fields that every later step reads. All edits go through one modifier
 * and are committed by a single Apply at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using Ixvero.RevitPrinter.Contracts;
using Ixvero.RevitPrinter.PilotApp.Extensions;
using Ixvero.RevitPrinter.PilotApp.Interfaces;
using Ixvero.RevitPrinter.PilotApp.ParametersSettings;
using Ixvero.RevitPrinter.PilotApp.Observers;
using Ascon.Pilot.SDK;
using NLog;

using Forms = System.Windows.Forms;
using IDataObject = Ascon.Pilot.SDK.IDataObject;


// ReSharper disable LocalizableElement
namespace Ixvero.RevitPrinter.PilotApp.Services
{
    /// <summary>
    /// Exported through MEF under IXpsSaver, so the host builds it with the importing constructor.
    /// </summary>
    [Export(typeof(IXpsSaver))]
    public class XpsSaver : IXpsSaver
    {
        /// <summary>
        /// Set on DWG objects on Storage; an object whose value equals the generated full name is
        /// reused instead of creating a new one.
        /// </summary>
        private const string DwgFullNameAttributeKey = "DwgFullName 3adf8c46-cb51-4dad-8a29-7dd5c70196df";
        /// <summary>
        /// Records the local path the DWG was uploaded from.
        /// </summary>
        private const string DwgLocationAttributeKey = "DwgLocation ddabfab6-85a8-4fc3-ae0c-d29f70754d96";
        /// <summary>
        /// Attribute that holds the Revit title block id of a sheet; PickSheetObject matches it,
        /// and SetSheetAttrsByParams writes it last on every saved sheet.
        /// </summary>
        private const string SheetId = "id_rvt_sheet";
        private readonly ILicenser _licenser;
        private readonly SynchroLoader _loader;
        private readonly ILogger _logger;
        private readonly IObjectModifier _modifier;
        private readonly IPilotDialogService _pilotDialogService;
        private readonly IObjectsRepository _repo;
        /// <summary>
        /// Assigned only in SetExtSettings, like the other settings-derived fields below.
        /// </summary>
        private ChangesTable _changesTable;
        /// <summary>
        /// May hold several type names separated by ';', which ParsePrintResponse splits and trims.
        /// </summary>
        private string _documentTypeName = "document";
        /// <summary>
        /// Rebuilt for each sheet from the configured rules plus the change-parameter rules of that
        /// sheet.
        /// </summary>
        private List<ParamToAttrRule> _rules;
        private Settings _settings;
        private DwgNameFactory _dwgNameFactory;

        /// <summary>
        /// Gets repository, modifier and dialogs from the host, logs the titles of the current
        /// person's org units at debug level, and subscribes to the module settings.
        /// </summary>
        [ImportingConstructor]
        public XpsSaver(IPilotServices pilotServices, ILicenser licenser)
        {
            _repo = pilotServices.Repository;
            _modifier = pilotServices.Modifier;
            _pilotDialogService = pilotServices.DialogService;
            _licenser = licenser;
            // Runs before GetCurrentClassLogger so the logger is created after the file
            // configuration has been loaded.
            SetupLogger();
            _logger = LogManager.GetCurrentClassLogger();
            var currentPerson = _repo.GetCurrentPerson();

            foreach (var orgUnitId in PersonExtensions.AllOrgUnits(currentPerson))
            {
                var orgUnit = _repo.GetOrganisationUnit(orgUnitId);
                _logger.Debug(orgUnit.Title);
            }

            // The observer calls SetExtSettings whenever the setting is delivered, which fills
            // _settings and the fields derived from it.
            pilotServices.PersonalSettings
                .SubscribeSetting(SettingsKey.RevitToPilotSettingsKey)
                .Subscribe(new PersonalSettingsObserver(SetExtSettings));

            _loader = new SynchroLoader(_repo);
        }

        /// <summary>
        /// Loads an NLog configuration from the user's profile folder; optional: true lets a
        /// missing file pass without an error.
        /// </summary>
        private void SetupLogger()
        {
            if (Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) is { } userProfile)
            {
                var cfgPath = Path.Combine(userProfile, ".ixvero", "RevitToPilotPrinter", "pilot logger.cfg");
                LogManager.Setup()
                    .LoadConfigurationFromFile(cfgPath, optional: true);
            }
        }

        /// <summary>
        /// Moves the work onto the WPF dispatcher and does not wait for the asynchronous part to
        /// finish. Any exception from the save is logged and shown in a message box instead of
        /// reaching the caller.
        /// </summary>
        public void Save(ProjectParseResponse projectResponse)
        {
            _logger.Info("Принят вызов на сохранение");
            Application.Current.Dispatcher.Invoke(async () =>
            {
                try
                {
                    await ParsePrintResponse(projectResponse);
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                    Forms.MessageBox.Show(e.Message);
                }
            });
        }

        /// <summary>
        /// Writes the cached value of a rule into its target attribute. A Format containing "{}"
        /// wraps the value, so Format "Sheet {}" with Cache "5" gives "Sheet 5". A Format without
        /// "{}" is ignored, and a null Cache is written as is.
        /// </summary>
        private static void SetRuleByParamSource(IObjectBuilder objectBuilder, ParamToAttrRule rule)
        {
            var cache = rule.Cache;
            if (!string.IsNullOrWhiteSpace(rule.Format) && cache != null)
            {
                if (rule.Format.Contains("{}")) cache = rule.Format.Replace("{}", cache);
            }
            objectBuilder.SetAttribute(rule.CheckAttrName(), cache);
        }


        /// <summary>
        /// Throws when settings have not arrived yet or no allowed types are configured; otherwise
        /// it returns the folder the user picked, or null on cancel.
        /// </summary>
        private IDataObject AskPilotParentObj()
        {
            if (_settings == null)
                throw new InvalidOperationException("Нет общих настроек модуля");

            var allowedTypes = _settings.AllowedTypes.Select(x => x.Type).ToList();
            _logger.Debug("Types allowed to contain XPS: {@}", allowedTypes);
            if (allowedTypes.Any())
                return LetUserSelectFolderWithCheck(allowedTypes);

            throw new InvalidOperationException("Не заданы типы куда можно вложить XPS");
        }

        /// <summary>
        /// Joins the sheet's values for the parameters named in the latest non-empty change row.
        /// With values "A" and "B", the first join gives ", A" and the second ", A, B", and the
        /// trim turns that into "A, B". Returns null when there is no change row and "" when every
        /// value is blank.
        /// </summary>
        private string BuildSnapshotReason(SheetParseResponse sheet)
        {
            _logger.Info("Building snapshot for {@}", new { sheet.PrintedPath, sheet.TitleBlockId });
            var snapshotReason = "";
            ChangeRow change = _changesTable.GetLatestNotEmptyChange(sheet, _settings.ParamsOrder);
            if (change == null)
                return null;
            foreach (var paramName in change.GetAsList().Where(x => x != null))
            {
                sheet.SheetParameters.TryGetValue(paramName, out var changeReason);
                if (!string.IsNullOrWhiteSpace(changeReason))
                {
                    snapshotReason = string.Join(", ", snapshotReason, changeReason);
                }
            }

            snapshotReason = snapshotReason.TrimStart(' ', ',');
            _logger.Info("Returning with reason: {}", snapshotReason);
            return snapshotReason;
        }

        /// <summary>
        /// The caller keeps the returned builder for every later edit of the new object. The
        /// printed file is added here, which is why new objects get no extra snapshot in
        /// HandleChangesOfSheet.
        /// </summary>
        private (IDataObject, IObjectBuilder) CreateSheetObject(IDataObject root, IType docType, SheetParseResponse sheet)
        {
            _logger.Info("Creating new sheet object");
            var objectId = Guid.NewGuid();
            var objectBuilder = _modifier.Create(objectId, root, docType);
            objectBuilder.AddFile(sheet.PrintedPath);
            return (objectBuilder.DataObject, objectBuilder);
        }

        /// <summary>
        /// Returns the first object in enumeration order on which the current user has the Edit
        /// flag, or null if there is none.
        /// </summary>
        private IDataObject GetFirstEditable(IEnumerable<IDataObject> children)
        {
            foreach (var child in children)
            {
                var access = _repo.GetMyCurrentAccess(child);
                if (access.HasFlag(AccessLevel.Edit))
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds one rule per non-blank parameter name of the change row, numbered from 1 with
        /// blanks skipped. For example, [X, "", Y] maps X to change_parameter_1 and Y to
        /// change_parameter_2. A null row adds nothing.
        /// </summary>
        private void AddChangeParameterRules(ChangeRow higherChange)
        {
            var curChangeIndex = 1;
            if (higherChange != null)
            {
                foreach (var change in higherChange.GetAsList())
                {
                    if (!string.IsNullOrWhiteSpace(change))
                        _rules.Add(new ParamToAttrRule
                        {
                            ParamSource = "Лист",
                            ParamName = change,
                            AttrName = $"change_parameter_{curChangeIndex++}",
                        });
                }
            }
        }


        /// <summary>
        /// Loads the Storage file objects and picks the first editable one whose full-name
        /// attribute equals the generated name.
        /// </summary>
        private async Task<IDataObject> GetDwgCandidateAsync(IEnumerable<Guid> storageFiles, string dwgFileName)
        {
            var files = await _loader.LoadObjects(storageFiles);
            var candidate = files.Where(
                    x =>  x.Attributes.ContainsKey(DwgFullNameAttributeKey) && x.Attributes[DwgFullNameAttributeKey].ToString() == dwgFileName
                );
            return GetFirstEditable(candidate);
        }

        /// <summary>
        /// Uploads each distinct, existing DWG file referenced by the sheets and returns a map from
        /// local path to Pilot object id. The target is the first directory found on Storage
        /// through the parent's relations. If none is found the map is empty, so no sheet gets a
        /// DWG link.
        /// </summary>
        private async Task<Dictionary<string, Guid>> GetOrCreateDwgObjects(
            ProjectParseResponse project,
            IDataObject parent)
        {
            _logger.Info("Сохранение dwg");
            var dwgToPilotObject = new Dictionary<string, Guid>();
            IDataObject storageParent = null;
            foreach (var relation in parent.Relations)
            {
                var storages = _repo.GetStorageObjects(new[] { _repo.GetStoragePath(relation.TargetId) });
                storageParent = storages.FirstOrDefault(x => x.IsDirectory)?.DataObject;
                if (storageParent != null) break;
            }

            if (storageParent == null)
            {
                _logger.Warn("Не найден объект на Storage для dwg. Выход.");
                return dwgToPilotObject;
            }

            _logger.Info("Объект на Storage {storage.id}", storageParent.Id);
            
            // First throws if the database has no type named "File".
            var fileType = _repo.GetTypes().First(x => x.Name == "File");
            
            var storageFiles = storageParent.TypesByChildren
                .Where(x => x.Value == fileType.Id)
                .Select(x => x.Key);

            // The result selector keeps only the key, so this yields each distinct DwgPath once. A
            // null path is dropped by File.Exists below.
            var groupByUniqueDwg = project.Sheets.GroupBy(x => x.DwgPath, (key, _) => key);
            var onlyExistsDwgPaths = groupByUniqueDwg.Where(File.Exists).ToArray();
            
            foreach (var dwgPath in onlyExistsDwgPaths)
            {
                var dwgShortName = Path.GetFileName(dwgPath);
                string dwgStorageShortName = _dwgNameFactory.CreateShortName(dwgShortName);
                string dwgStorageFullName = _dwgNameFactory.CreateName(dwgShortName);

                var dwgCandidate = await GetDwgCandidateAsync(storageFiles, dwgStorageFullName);
                // Replaced with the existing object's id when a candidate is reused, so the map
                // always holds the id of the object that is edited.
                var newObjectId = Guid.NewGuid();
                IObjectBuilder builder;
                if (dwgCandidate == null)
                {
                    _logger.Info("Создание нового объекта для dwg {guid}", newObjectId);
                    builder = _modifier
                        .CreateById(newObjectId, storageParent.Id, fileType);
                }
                else
                {
                    // A snapshot with no reason is created on the reused object before the new
                    // file is added.
                    builder = _modifier
                        .Edit( dwgCandidate )
                        .CreateFileSnapshot(null);
                    newObjectId = dwgCandidate.Id;
                    _logger.Info("Замена файла у существующего объекта dwg {guid}", newObjectId);
                }
                
                // The same attributes are written for new and reused objects, so a reused object
                // is found again by full name on the next save.
                builder
                    .AddFile(dwgPath)
                    .SetAttribute("$Title", dwgStorageShortName)
                    .SetAttribute(DwgLocationAttributeKey, dwgPath)
                    .SetAttribute(DwgFullNameAttributeKey, dwgStorageFullName)
                    ;
                dwgToPilotObject[dwgPath] = newObjectId;
            }

            return dwgToPilotObject;
        }


        /// <summary>
        /// Compares the attribute and the title block id as strings.
        /// </summary>
        private IDataObject PickSheetObject(List<IDataObject> children, SheetParseResponse sheet)
        {
            var sheetCandidates = children
                .Where(child => child.Attributes.ContainsKey(SheetId)
                                && child.Attributes[SheetId].ToString() == sheet.TitleBlockId.ToString()
                );
            return GetFirstEditable(sheetCandidates);
        }
        
        /// <summary>
        /// The reason attribute is written whenever one is configured, even for new objects. A
        /// snapshot with the new file is made only for existing objects, because CreateSheetObject
        /// already added the file to new ones.
        /// </summary>
        private void HandleChangesOfSheet(SheetParseResponse sheet, bool isNewCandidate, IObjectBuilder doc)
        {
            var snapshotReason = BuildSnapshotReason(sheet);
            if (_settings.Changes.Attribute != null)
                doc.SetAttribute(_settings.Changes.Attribute, snapshotReason);

            if (!isNewCandidate)
            {
                _logger.Info("Установка изменения. Лист {sheetId}. Объект {objectId} причина {reason}",
                    sheet.TitleBlockId, doc.DataObject.Id, snapshotReason);
                doc
                    .CreateFileSnapshot(snapshotReason)
                    .AddFile(sheet.PrintedPath);
            }
        }

        /// <summary>
        /// Returns the first selected object, or null when the dialog is cancelled.
        /// </summary>
        private IDataObject LetUserSelectFolder(IPilotDialogOptions options)
        {
            _logger.Info("Creating selection");
            return _pilotDialogService.ShowDocumentsSelectorDialog(options).FirstOrDefault();
        }

        /// <summary>
        /// Throws if none of the allowed names matches a database type. Otherwise it keeps asking
        /// until the user cancels, which returns null, or picks an object whose type name matches
        /// case-insensitively and on which the user has Create access.
        /// </summary>
        private IDataObject LetUserSelectFolderWithCheck(List<string> allowedTypes)
        {
            var allowedTypesText = _repo.GetTypes().Where(x => allowedTypes.Contains(x.Name)).Select(x => x.Title)
                .ToList();
            if (!allowedTypesText.Any())
                throw new InvalidOperationException(
                    "Не вышло соотнести типы куда можно вложить XPS с типами базы данных в Pilot-myAdmin");
            var options = _pilotDialogService.NewOptions()
                .WithAllowMultiSelect(false)
                .WithCaption("Укажите папку")
                .WithOkButtonCaption("Сохранить");

            IDataObject selectedFolder = null;
            while (true)
            {
                selectedFolder = LetUserSelectFolder(options);
                if (selectedFolder is null)
                    break;

                if (!allowedTypes.Any(t => string.Equals(t, selectedFolder.Type.Name, StringComparison.CurrentCultureIgnoreCase)))
                {
                    Forms.MessageBox.Show(string.Join(Environment.NewLine,
                        "Нельзя вложить в " + selectedFolder.Type.Title, "Можно использовать:",
                        string.Join(Environment.NewLine, allowedTypesText)));
                    _logger.Info("Not successful selection");
                    continue;
                }

                if (_repo.GetMyCurrentAccess(selectedFolder).HasFlag(AccessLevel.Create))
                    break;
                Forms.MessageBox.Show("Нет права записи в выбранный объект");
                _logger.Info("\"no rights\" unsuccessful selection");
            }

            return selectedFolder;
        }

        /// <summary>
        /// Leaves early when there is no license, the user cancels, or no configured document type
        /// exists. Children of the parent are loaded once before the loops.
        /// </summary>
        private async Task ParsePrintResponse(ProjectParseResponse project)
        {
            _logger.Info("Проверка лицензии...");
            var licenseStatus = _licenser.GetLicense();
            if (!licenseStatus) {
                _logger.Info("Лицензия не найдена, отмена.");
                _pilotDialogService.ShowBalloon(
                    "Печать из Ревита", 
                    "Нет лицензии. Приобретите или активируйте продукт.", 
                    PilotBalloonIcon.Error);
                return;
            }
            _logger.Info("Лицензия проверена");

            var parent = AskPilotParentObj();
            if (parent == null)
                return;
            _logger.Info("Получен родительский объект {objectId}, сохраняем.", parent.Id);
            
            _logger.Info("Типы для документа {docTypes}", _documentTypeName);
            // For example "document; drawing" becomes two trimmed names, each resolved with
            // _repo.GetType.
            var parentDocTypes = _documentTypeName.Split(';')
                .Select(o => o.Trim()).Select(_repo.GetType).ToList();
            // An Id of -1 marks a name that was not found, as the warning below reports.
            if (!parentDocTypes.Any(x => x.Id > -1))
            {
                Forms.MessageBox.Show("Не заданы типы для документа. Свяжитесь с администратором");
                return;
            }

            if (parentDocTypes.Any(x => x.Id == -1))
            {
                _logger.Warn("В настройках плагина, для документа указаны типы, которых нет в myAdmin");
            }

            // Only types the parent's type allows as children are used; the sheet loop runs once
            // per such type.
            var compatibleToParent = parentDocTypes.Where(x => parent.Type.Children.Contains(x.Id));
            _logger.Info("Dwg поключен: {saveOnStorage}", _settings.SaveOnStorage);
            var children = await _loader.LoadChildren(parent);
            var dwgToPilotObject = new Dictionary<string, Guid>();
            if (_settings.SaveOnStorage)
            {
                dwgToPilotObject = await GetOrCreateDwgObjects(project, parent);
                _logger.Info("Полученные объекты для dwg {viewToPilotObject}", dwgToPilotObject);
            }

            // Collects DWG paths linked to some sheet, so uploaded DWGs with no link can be
            // removed afterwards.
            var usedDwgs = new HashSet<string>();

            foreach (var pilotDocumentType in compatibleToParent)
            {
                foreach (var sheet in project.Sheets)
                {
                    // Gives the sheet access to the project it came from; its Project.Parameters
                    // are logged with the sheet in SetSheetAttrsByParams.
                    sheet.Project = project;
                    if (string.IsNullOrWhiteSpace(sheet.PrintedPath))
                    {
                        _logger.Warn("Не указан путь для листа {sheetId}", sheet.TitleBlockId);
                        continue;
                    }

                    if (!File.Exists(sheet.PrintedPath))
                    {
                        _logger.Warn("Файл по пути не сущствует {sheetPath}", sheet.PrintedPath);
                        continue;
                    }

                    var doc = PickSheetObject(children, sheet);
                    IObjectBuilder builder = null;
                    var isNewCandidate = false;
                    var stopTrying = false;
                    var skipThis = false;
                    if (doc == null)
                    {
                        (doc, builder) = CreateSheetObject(parent, pilotDocumentType, sheet);
                        isNewCandidate = true;
                        stopTrying = true;
                    }

                    // Access is checked again on each pass. TryOnce repeats the check, Skip drops
                    // this sheet, and NewDocument switches to a freshly created object.
                    while (!stopTrying && (_repo.GetMyCurrentAccess(doc) & AccessLevel.Edit) == 0)
                    {
                        var decision =
                            new Views.CustomMessageBox("Недостаточно прав", "Нет прав для документа " + doc.DisplayName,
                                Views.Icon.WarningIcon).Show();
                        switch (decision)
                        {
                            case Views.MessageBoxResult.TryOnce:
                                break;
                            case Views.MessageBoxResult.Skip:
                                stopTrying = true;
                                skipThis = true;
                                break;
                            case Views.MessageBoxResult.NewDocument:
                                (doc, builder) = CreateSheetObject(parent, pilotDocumentType, sheet);
                                isNewCandidate = true;
                                stopTrying = true;
                                break;
                        }
                    }

                    if (skipThis) continue;

                    _logger.Info("Объект для листа. Лист {sheetId}. Объект {candidateId}", sheet.TitleBlockId, doc.Id);
                    // New objects keep their creation builder; existing ones are opened for
                    // editing here.
                    var currentSheetObjectBuilder = builder ?? _modifier.Edit(doc);

                    currentSheetObjectBuilder
                        .SetRevitMarker(_repo);

                    SetSheetAttrsByParams(currentSheetObjectBuilder, sheet);

                    HandleChangesOfSheet(sheet, isNewCandidate, currentSheetObjectBuilder);

                    // The element id passed here is not read by SaveToDataBaseXaml, which makes
                    // its own.
                    SaveToDataBaseXaml(doc, pilotDocumentType.Configuration(), Guid.NewGuid());
                    
                    if (sheet.DwgPath != null)
                    {
                        // Links the sheet only to a DWG that was uploaded in this run.
                        if (_settings.SaveOnStorage && dwgToPilotObject.TryGetValue(sheet.DwgPath, out var dwgObjectId))
                        {
                            _modifier.ReCreateLink(doc.Id, dwgObjectId);
                            usedDwgs.Add(sheet.DwgPath);
                        }
                    }
                }

                // Any DWG object that was uploaded but never linked to a sheet, for example
                // because its sheets were skipped, is deleted.
                if (_settings.SaveOnStorage)
                {
                    var unusedDwg = dwgToPilotObject.Where(x => !usedDwgs.Contains(x.Key));
                    foreach (var dwg in unusedDwg)
                    {
                        _logger.Warn("Удаление dwg. Нет связи с xps. Путь к dwg {dwgPath}.", dwg.Key);
                        _modifier.DeleteById(dwg.Value);
                    }
                }
            }

            // Commits every create, edit, link and delete queued on the modifier.
            _modifier.Apply();
        }

        /// <summary>
        /// An empty configuration adds nothing. Otherwise the text is parsed as XML, so invalid XML
        /// throws. A serialized GraphicLayerService with a new element id and the XML text are then
        /// added as two files.
        /// </summary>
        private void SaveToDataBaseXaml(IDataObject dataObject, string xamlObject, Guid elementId)
        {
            if (xamlObject == string.Empty)
                return;
            var objectBuilder = _modifier
                .Edit(dataObject);
            var memoryStream = new MemoryStream();
            var xaml = XElement.Parse(xamlObject);
            using (var streamWriter = new StreamWriter(memoryStream))
            {
                
                streamWriter.Write(xaml.ToString());
                streamWriter.Flush();

                var glElement = new GraphicLayerService()
                {
                    ElementId = Guid.NewGuid()
                };

                var serializer = new XmlSerializer(typeof(GraphicLayerService));
                
                using (var tmpstream = new MemoryStream())
                {
                    serializer.Serialize(tmpstream, glElement);
                    // Rewound so AddFile reads the serialized element from its start.
                    tmpstream.Position = 0;
                    objectBuilder.AddFile("PILOT_GRAPHIC_LAYER_ELEMENT_" + glElement.ElementId, tmpstream, DateTime.Now,
                        DateTime.Now, DateTime.Now);
                }

                // Rewound after writing so the whole XML text is read by AddFile.
                memoryStream.Position = 0;
                objectBuilder.AddFile("PilotTextLabels", memoryStream, DateTime.Now, DateTime.Now, DateTime.Now);
            }
        }

        /// <summary>
        /// Settings callback that replaces every settings-derived field. A null ObjectType falls
        /// back to "document", and the DWG name factory is rebuilt from the date and length
        /// options.
        /// </summary>
        private void SetExtSettings(Settings settings)
        {
            _logger.Info("legacy log. Getting settings");
            _logger.Trace("{@}", settings);
            _settings = settings;
            _documentTypeName = _settings.ObjectType ?? "document";
            _changesTable = _settings.ChangesTable;
            _dwgNameFactory = new DwgNameFactory(settings.SaveDwgUnderDate, settings.StorageFileNameLength);

        }

        /// <summary>
        /// Fills the sheet object's attributes from the rules. GetValue is run on each rule before
        /// any value is written, and later steps read each rule's Cache.
        /// </summary>
        private void SetSheetAttrsByParams(IObjectBuilder doc, SheetParseResponse sheet)
        {
            _logger.Info("legacy log. Setting attributes");
            _logger.Trace("{@}", new { doc.DataObject.Id, sheet.SheetParameters, sheet.Project.Parameters });
            var change = _changesTable.GetLatestNotEmptyChange(sheet, _settings.ParamsOrder);
            // Each sheet starts from the configured rules, so change rules added for an earlier
            // sheet neither reach this one nor pile up in the settings.
            _rules = new List<ParamToAttrRule>(_settings.Rules);
            AddChangeParameterRules(change);
            foreach (var rule in _rules)
            {
                rule.GetValue(sheet);
            }
            
            // Groups rules by target attribute so each attribute is written once. Each group keeps
            // its last rule with a non-blank value, or its first rule if all are blank. For
            // example, rules with "A" and then a blank for one attribute write "A".
            var duplicates = _rules.GroupBy(x=>x.CheckAttrName()).ToList();
            List<ParamToAttrRule> rulesToWrite = new(duplicates.Count);
            foreach (var duplicate in duplicates)
            {
                var groupWithValue = duplicate.LastOrDefault(x => !string.IsNullOrWhiteSpace(x.Cache));
                groupWithValue ??= duplicate.First();
                rulesToWrite.Add(groupWithValue);
            }
            
            foreach (var rule in rulesToWrite)
            {
                SetRuleByParamSource(doc, rule);
            }

            // Written after the rules so the sheet id attribute is set on every saved sheet and
            // overrides any rule aimed at the same name.
            doc.SetAttribute(SheetId, sheet.TitleBlockId);
        }
    }
}
