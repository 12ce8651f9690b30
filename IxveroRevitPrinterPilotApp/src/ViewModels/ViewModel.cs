/*
 * Holds the plugin settings that a WPF view edits: the rules mapping parameters to attributes,
 * allowed types, change rows, parameter order and the file-saving options. The constructor loads
 * them as JSON from the setting provider, using defaults for anything missing or unreadable. It
 * then wires change notifications from the view model, its collections and their items, so that an
 * edit re-serializes the whole settings object and writes it back. Commands add, delete or paste
 * items, and each added item is subscribed so its later edits also save. The _isLoaded flag keeps
 * the loading phase from writing.
 */
namespace Ixvero.RevitPrinter.PilotApp.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    using Ascon.Pilot.SDK;

    using Newtonsoft.Json;

    using UiLib;

    using Ixvero.RevitPrinter.PilotApp.ParametersSettings;

    internal class ViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Readonly, so only the constructor can set it, and once it is true nothing turns it back
        /// to false.
        /// </summary>
        private readonly bool _isLoaded;
        private readonly ISettingValueProvider _settingValueProvider;

        private ICommand _addChangeRow;
        private ICommand _addRule;
        private ICommand _addType;
        private ICommand _deleteType;
        private ObservableCollection<AllowedType> _allowedTypes;
        private Changes _changes;
        private string? _changesAttribute;
        private ObservableCollection<ChangeRow> _changesTable;
        private ICommand? _deleteChangeRow;
        private ICommand? _deleteRule;
        private string? _objectType;
        private bool _overrideDwg;
        private ParamsOrder _paramsOrder;
        private ICommand? _pasteRules;

        private ObservableCollection<ParamToAttrRule> _rules;

        private bool _saveDwgUnderDate;
        private bool _saveOnStorage;
        private ChangeRow? _selectedChange;
        private ParamToAttrRule? _selectedRule;
        private int _storageFileNameLength;

        private AllowedType selectedType;

        /// <summary>
        /// Read from the executing assembly once per view model instance, for display.
        /// </summary>
        public string AssemblyVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public ViewModel(ISettingValueProvider settingValueProvider)
        {
            _settingValueProvider = settingValueProvider;
            SetSettings();

            // Сохранение настроек при внесении изменений
            PropertyChanged += SaveJsonOnChange;
            // These collection handlers catch adds, removals and replacements. Edits inside
            // existing items are caught by the per-item subscriptions made at the end of
            // SetSettings. Both are attached to the collection instances that exist at this point.
            if (Rules != null) Rules.CollectionChanged += SaveJsonOnChange;
            if (AllowedTypes != null) AllowedTypes.CollectionChanged += SaveJsonOnChange;
            if (Changes != null) Changes.PropertyChanged += SaveJsonOnChange;
            if (ChangesTable != null) ChangesTable.CollectionChanged += SaveJsonOnChange;
            if (ParamsOrder != null) ParamsOrder.CollectionChanged += SaveJsonOnChange;

            // Set last. Until then SaveJsonOnChange returns without writing.
            _isLoaded = true;
        }

        public ICommand AddChangeRow
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance. It can run only while ChangesTable exists.
                return _addChangeRow
                       ?? (_addChangeRow =
                           new CommandLight(
                               _ =>
                               {
                                   HandleNewChangeRow();
                               },
                               _ => ChangesTable != null));
            }
        }

        public ICommand AddRule
        {
            get
            {
                return _addRule
                       ?? (_addRule =
                           new CommandLight(
                               _ =>
                               {
                                   HandleNewRule();
                               },
                               _ => Rules != null));
            }
        }

        public ICommand AddType
        {
            get
            {
                return _addType
                       ?? (_addType =
                           new CommandLight(
                               _ =>
                               {
                                   HandleNewType();
                               },
                               _ => AllowedTypes != null));
            }
        }

        public ICommand DeleteType
        {
            get
            {
                return _deleteType
                       ?? (_deleteType =
                           new CommandLight(
                               _ =>
                               {
                                   // Runs only while a type is selected, and DeleteSelectedType
                                   // checks the selection again before removing it.
                                   DeleteSelectedType();
                               },
                               _ => selectedType != null));
            }
        }

        public ObservableCollection<AllowedType> AllowedTypes
        {
            get => _allowedTypes;
            set
            {
                SetField(ref _allowedTypes, value);
            }
        }

        public Changes Changes
        {
            get => _changes;
            set => SetField(ref _changes, value);
        }

        public string? ChangesAttribute
        {
            get => _changesAttribute;
            set => SetField(ref _changesAttribute, value);
        }

        public ObservableCollection<ChangeRow> ChangesTable
        {
            get => _changesTable;
            set => SetField(ref _changesTable, value);
        }

        public ICommand? DeleteChangeRow
        {
            get
            {
                return _deleteChangeRow
                       ?? (_deleteChangeRow =
                           new CommandLight(
                               _ =>
                               {
                                   // CanExecute enables this only while a row is selected. The
                                   // removal raises CollectionChanged, so the settings are saved.
                                   ChangesTable.Remove(SelectedChange!);
                               },
                               _ => SelectedChange != null));
            }
        }

        public ICommand? DeleteRule
        {
            get
            {
                return _deleteRule
                       ?? (_deleteRule =
                           new CommandLight(
                               _ =>
                               {
                                   // The removal goes through the Rules collection's
                                   // CollectionChanged handler and saves, like any other removal.
                                   Rules.Remove(SelectedRule!);
                               },
                               _ => SelectedRule != null));
            }
        }

        public string? ObjectType
        {
            get => _objectType;
            set => SetField(ref _objectType, value);
        }

        public bool OverrideDwg
        {
            get => _overrideDwg;
            set => SetField(ref _overrideDwg, value);
        }

        public ParamsOrder ParamsOrder
        {
            get => _paramsOrder;
            // Private setter: within this class, only SetSettings replaces the order object.
            private set => SetField(ref _paramsOrder, value);
        }

        public ICommand PasteRules
        {
            get
            {
                return _pasteRules
                       ?? (_pasteRules =
                           new CommandLight(
                               _ =>
                               {
                                   PasteJson();
                               },
                               _ => CanPasteJson()));
            }
        }

        /// <summary>
        /// Static and shared by all instances. It is copied from ParamToAttrRule.ParamSources once,
        /// when the type is first used.
        /// </summary>
        public static ObservableCollection<string> ParamSources { get; set; }
            = new ObservableCollection<string>(ParamToAttrRule.ParamSources);

        public ObservableCollection<ParamToAttrRule> Rules
        {
            get => _rules;
            set => SetField(ref _rules, value);
        }

        public bool SaveDwgUnderDate
        {
            get => _saveDwgUnderDate;
            set => SetField(ref _saveDwgUnderDate, value);
        }

        public bool SaveOnStorage
        {
            get => _saveOnStorage;
            set => SetField(ref _saveOnStorage, value);
        }

        public ChangeRow? SelectedChange
        {
            get => _selectedChange;
            set => SetField(ref _selectedChange, value);
        }

        public ParamToAttrRule? SelectedRule
        {
            get => _selectedRule;
            set => SetField(ref _selectedRule, value);
        }

        public int StorageFileNameLength
        {
            get => _storageFileNameLength;
            set => SetField(ref _storageFileNameLength, value);
        }

        public AllowedType SelectedType
        {
            get
            {
                return selectedType;
            }

            set
            {
                SetField(ref selectedType, value);
            }
        }

        /// <summary>
        /// Runs on every CanExecute query. Any exception, from reading the clipboard or from
        /// parsing it, yields false, as does text that gives no list (empty or the literal null).
        /// </summary>
        private bool CanPasteJson()
        {
            try
            {
                return JsonConvert.DeserializeObject<List<ParamToAttrRule>>(Clipboard.GetText()) != null;
            }
            catch
            {
                return false;
            }
        }

        private void HandleNewChangeRow()
        {
            var newChangeRow = new ChangeRow();
            // The add raises CollectionChanged and saves at once. The row is subscribed
            // afterwards, so its later field edits save through PropertyChanged.
            ChangesTable.Add(newChangeRow);
            newChangeRow.PropertyChanged += SaveJsonOnChange;
        }

        private void HandleNewRule()
        {
            var newRule = new ParamToAttrRule();
            Rules.Add(newRule);
            newRule.PropertyChanged += SaveJsonOnChange;
        }

        private void HandleNewType()
        {
            var newType = new AllowedType();
            // A new type has an empty Type, and SaveJsonOnChange filters blank types out, so it is
            // not stored until it is given a name.
            AllowedTypes.Add(newType);
            newType.PropertyChanged += SaveJsonOnChange;
        }

        private void DeleteSelectedType()
        {
            if (selectedType != null)
                AllowedTypes.Remove(selectedType);
        }

        /// <summary>
        /// Replaces all rules with the clipboard list rather than appending to them. The Rules
        /// setter raises PropertyChanged, which saves, and only then are the collection and item
        /// handlers attached.
        /// </summary>
        private void PasteJson()
        {
            var newRules = JsonConvert.DeserializeObject<List<ParamToAttrRule>>(Clipboard.GetText());
            Rules = new ObservableCollection<ParamToAttrRule>(newRules);
            Rules.CollectionChanged += SaveJsonOnChange;
            // Each pasted rule gets its own PropertyChanged handler, as SetSettings does at load,
            // so that later edits to it are saved.
            SubscribeRules();
        }

        /// <summary>
        /// This overload and the next adapt the collection and property event signatures to the
        /// single parameterless save below.
        /// </summary>
        private void SaveJsonOnChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            SaveJsonOnChange();
        }

        private void SaveJsonOnChange(object? sender, PropertyChangedEventArgs e)
        {
            SaveJsonOnChange();
        }

        private void SaveJsonOnChange()
        {
            if (!_isLoaded)
                return;
            // Rewrites the whole settings object on every change. AllowedTypes entries whose Type
            // is null, empty or whitespace are left out. ChangesTable and ParamsOrder are
            // converted to their stored forms, and the JSON is indented.
            var json  = JsonConvert.SerializeObject (new Settings
                               {
                                   Rules = Rules.ToList(),
                                   Changes = Changes,
                                   ObjectType = ObjectType,
                                   AllowedTypes = AllowedTypes.Where(x=> !string.IsNullOrWhiteSpace(x.Type)).ToList(),
                                   ChangesTable = new ChangesTable(ChangesTable),
                                   ParamsOrder = ParamsOrder.GetOrder(),
                                   SaveOnStorage = SaveOnStorage,
                                   StorageFileNameLength = StorageFileNameLength,
                                   OverrideDwg = OverrideDwg,
                                   SaveDwgUnderDate = SaveDwgUnderDate
                               },
                                Newtonsoft.Json.Formatting.Indented);
            _settingValueProvider.SetValue(json);
        }

        private void SetSettings()
        {
            // Blank stored text is replaced by the JSON literal null. That deserializes to a null
            // Settings, so every property below falls back to its default.
            var json = _settingValueProvider.GetValue();

            if (string.IsNullOrWhiteSpace(json))
                json = "null";

            Settings settings = null;
            try
            {
                settings = JsonConvert.DeserializeObject<Settings>(json);
            }
            catch (JsonReaderException)
            { }

            // Each collection is wrapped in a new observable collection, so the loaded lists and
            // the bound collections are separate objects.
            Rules = new ObservableCollection<ParamToAttrRule>(settings?.Rules ?? new List<ParamToAttrRule>());
            Changes = settings?.Changes ?? new Changes();
            ObjectType = settings?.ObjectType;
            AllowedTypes = new ObservableCollection<AllowedType>(settings?.AllowedTypes ?? new List<AllowedType>());
            ChangesTable = new ObservableCollection<ChangeRow>(settings?.ChangesTable ?? new List<ChangeRow>());
            // A stored order is handed to the ParamsOrder constructor; when none is stored, a
            // default-constructed order is used.
            ParamsOrder = settings?.ParamsOrder == null ? new ParamsOrder() : new ParamsOrder(settings.ParamsOrder);
            SaveOnStorage = settings?.SaveOnStorage ?? false;
            // Defaults when nothing is stored: file name length 4, OverrideDwg true, and
            // SaveOnStorage and SaveDwgUnderDate false.
            StorageFileNameLength = settings?.StorageFileNameLength ?? 4;
            SaveDwgUnderDate = settings?.SaveDwgUnderDate ?? false;
            OverrideDwg = settings?.OverrideDwg ?? true;

            // Item handlers are attached only after every property is set. The constructor
            // attaches the collection handlers after this method returns.
            SubscribeRules();
            SubscribeAllowedTypes();
            SubscribeChanges();
        }

        /// <summary>
        /// This and the two subscribe methods below attach the same save handler to each item
        /// already in a collection. Items added later are subscribed by the Handle methods instead.
        /// </summary>
        private void SubscribeAllowedTypes()
        {
            foreach (var type in AllowedTypes)
            {
                type.PropertyChanged += SaveJsonOnChange;
            }
        }

        private void SubscribeChanges()
        {
            foreach (var changeRow in ChangesTable)
            {
                changeRow.PropertyChanged += SaveJsonOnChange;
            }
        }

        private void SubscribeRules()
        {
            foreach (var rule in Rules)
            {
                rule.PropertyChanged += SaveJsonOnChange;
            }
        }
    }
}
