// Plain stand-in for the Pilot SDK (Ascon.Pilot.SDK), written from the plug-in's calls only: the
// contracts the Pilot client hands to a plug-in through MEF. The client's side of them is in
// stubs/PilotHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Ascon.Pilot.SDK
{
    /// <summary>A plug-in the client loads; the client disposes it when unloading.</summary>
    public interface IDataPlugin : IDisposable
    {
    }

    public enum ClientType
    {
        ArchiveClient,
        WebClient,
        LongtermClient,
        AutomationClient,
        ExternalClient,
    }

    public interface IClientInfo
    {
        ClientType GetClientType();
    }

    public enum PilotBalloonIcon
    {
        None,
        Info,
        Warning,
        Error,
    }

    public interface IPilotDialogOptions
    {
        IPilotDialogOptions WithAllowMultiSelect(bool allowMultiSelect);

        IPilotDialogOptions WithCaption(string caption);

        IPilotDialogOptions WithOkButtonCaption(string caption);
    }

    public interface IPilotDialogService
    {
        void ShowBalloon(string title, string text, PilotBalloonIcon icon);

        IPilotDialogOptions NewOptions();

        IEnumerable<IDataObject> ShowDocumentsSelectorDialog(IPilotDialogOptions options);
    }

    [Flags]
    public enum AccessLevel
    {
        None = 0,
        View = 1,
        Create = 2,
        Edit = 4,
        Full = View | Create | Edit,
    }

    public class Access
    {
        public Access(AccessLevel accessLevel) => AccessLevel = accessLevel;

        public AccessLevel AccessLevel { get; }
    }

    public interface IAccessRecord
    {
        int OrgUnitId { get; }

        Access Access { get; }
    }

    public enum AttributeType
    {
        String,
        Integer,
        Double,
        DateTime,
        UserState,
    }

    public interface IAttribute
    {
        string Name { get; }

        AttributeType Type { get; }

        bool IsService { get; }
    }

    public interface IType
    {
        int Id { get; }

        string Name { get; }

        string Title { get; }

        IEnumerable<IAttribute> Attributes { get; }

        /// <summary>The ids of the types an object of this type may hold.</summary>
        IEnumerable<int> Children { get; }
    }

    public static class TypeConfigurationExtensions
    {
        /// <summary>The type's configuration XAML; the stand-in's types carry none.</summary>
        public static string Configuration(this IType type) => string.Empty;
    }

    public enum ObjectRelationType
    {
        Link,
        Custom,
    }

    public interface IRelation
    {
        Guid Id { get; }

        ObjectRelationType Type { get; }

        string Name { get; }

        Guid TargetId { get; }
    }

    public class Relation : IRelation
    {
        public Guid Id { get; set; }

        public ObjectRelationType Type { get; set; }

        public string Name { get; set; }

        public Guid TargetId { get; set; }
    }

    public enum DataState
    {
        NoData,
        Loaded,
    }

    public interface IDataObject
    {
        Guid Id { get; }

        string DisplayName { get; }

        IType Type { get; }

        DataState State { get; }

        IDictionary<string, object> Attributes { get; }

        IEnumerable<IRelation> Relations { get; }

        IEnumerable<Guid> Children { get; }

        /// <summary>Each child's id with its type's id.</summary>
        IDictionary<Guid, int> TypesByChildren { get; }

        IEnumerable<IAccessRecord> Access2 { get; }
    }

    public interface IStorageDataObject
    {
        bool IsDirectory { get; }

        IDataObject DataObject { get; }
    }

    public interface IUserState
    {
        Guid Id { get; }

        string Name { get; }
    }

    public static class SystemStates
    {
        public static Guid TASK_NONE_STATE_ID { get; } = new Guid("0c8d2b68-3e66-4f4e-9d1a-5b5c8b7e1f00");
    }

    public interface IPosition
    {
        int Position { get; }
    }

    public interface IPerson
    {
        int Id { get; }

        bool IsAdmin { get; }

        IEnumerable<IPosition> Positions { get; }
    }

    public static class PersonExtensions
    {
        /// <summary>The organisation units the person holds a position in.</summary>
        public static IEnumerable<int> AllOrgUnits(this IPerson person) => person.Positions.Select(p => p.Position);
    }

    public interface IOrganisationUnit
    {
        int Id { get; }

        string Title { get; }

        IEnumerable<int> Children { get; }
    }

    public interface IObjectsRepository
    {
        IPerson GetCurrentPerson();

        IOrganisationUnit GetOrganisationUnit(int id);

        IEnumerable<IOrganisationUnit> GetOrganisationUnits();

        IEnumerable<IUserState> GetUserStates();

        AccessLevel GetCurrentAccess(Guid objectId, int personId);

        IEnumerable<IType> GetTypes();

        /// <summary>The type of that name; one with Id -1 when there is none.</summary>
        IType GetType(string name);

        string GetStoragePath(Guid objectId);

        IEnumerable<IStorageDataObject> GetStorageObjects(IEnumerable<string> paths);

        IObservable<IDataObject> SubscribeObjects(IEnumerable<Guid> ids);
    }

    public interface IObjectBuilder
    {
        IDataObject DataObject { get; }

        IObjectBuilder SetAttribute(string name, string value);

        IObjectBuilder SetAttribute(string name, long value);

        IObjectBuilder SetAttribute(string name, Guid value);

        IObjectBuilder AddFile(string path);

        IObjectBuilder AddFile(string name, Stream content, DateTime creationTime, DateTime lastAccessTime, DateTime lastWriteTime);

        IObjectBuilder CreateFileSnapshot(string reason);
    }

    /// <summary>Queues changes to objects; Apply commits them.</summary>
    public interface IObjectModifier
    {
        IObjectBuilder Create(Guid id, IDataObject parent, IType type);

        IObjectBuilder CreateById(Guid id, Guid parentId, IType type);

        IObjectBuilder Edit(IDataObject dataObject);

        IObjectBuilder EditById(Guid id);

        void DeleteById(Guid id);

        void CreateLink(Relation relation1, Relation relation2);

        void RemoveLink(IDataObject dataObject, IRelation relation);

        void Apply();
    }

    public interface IPersonalSettings
    {
        IObservable<KeyValuePair<string, string>> SubscribeSetting(string key);
    }

    public interface ISettingValueProvider
    {
        string GetValue();

        void SetValue(string value);
    }

    /// <summary>A page of the client's settings editor, stored under Key.</summary>
    public interface ISettingsFeature
    {
        string Key { get; }

        string Title { get; }

        FrameworkElement Editor { get; }

        void SetValueProvider(ISettingValueProvider settingValueProvider);
    }

    public interface ILicenseInfo
    {
        bool IsCheated { get; }

        bool IsExpired { get; }

        int MaxLicensesCount { get; }
    }

    public interface ILicenseManager
    {
        /// <summary>Asks for a seat of the product: true when one is taken.</summary>
        IObservable<bool> Consume(int productId);

        void Release(int productId);

        IObservable<ILicenseInfo> LoadLicenseInfo(int productId);
    }

    public interface IHandle
    {
    }

    public interface IHandle<in TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Unsubscribe(object subscriber);
    }

    public class OnlineEventArgs : EventArgs
    {
    }

    public class UnloadedEventArgs : EventArgs
    {
    }

    public interface IFileProvider
    {
    }

    public interface IAttributeFormatParser
    {
    }

    /// <summary>An element of a document's graphic layer, stored as XML beside the document.</summary>
    public interface IGraphicLayerElement
    {
    }
}
