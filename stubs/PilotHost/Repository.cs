// In-memory stand-ins for the Pilot client's object repository and modifier, for PilotHost:
// objects, types, people, organisation units and user states held in memory; the modifier queues
// its changes until Apply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Ascon.Pilot.SDK;

namespace PilotHost
{
    public class MemoryAttribute : IAttribute
    {
        public MemoryAttribute(string name, AttributeType type, bool isService = false)
        {
            Name = name;
            Type = type;
            IsService = isService;
        }

        public string Name { get; }

        public AttributeType Type { get; }

        public bool IsService { get; }
    }

    public class MemoryType : IType
    {
        public MemoryType(int id, string name, string title, IEnumerable<IAttribute> attributes = null, IEnumerable<int> children = null)
        {
            Id = id;
            Name = name;
            Title = title;
            Attributes = attributes?.ToList() ?? new List<IAttribute>();
            Children = children?.ToList() ?? new List<int>();
        }

        public int Id { get; }

        public string Name { get; }

        public string Title { get; }

        public IEnumerable<IAttribute> Attributes { get; }

        public IEnumerable<int> Children { get; }
    }

    public class MemoryAccessRecord : IAccessRecord
    {
        public MemoryAccessRecord(int orgUnitId, AccessLevel accessLevel)
        {
            OrgUnitId = orgUnitId;
            Access = new Access(accessLevel);
        }

        public int OrgUnitId { get; }

        public Access Access { get; }
    }

    public class MemoryObject : IDataObject
    {
        public MemoryObject(Guid id, IType type, string displayName)
        {
            Id = id;
            Type = type;
            DisplayName = displayName;
        }

        public Guid Id { get; }

        public string DisplayName { get; }

        public IType Type { get; }

        public DataState State => DataState.Loaded;

        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();

        public List<IRelation> Relations { get; } = new List<IRelation>();

        IEnumerable<IRelation> IDataObject.Relations => Relations;

        public List<Guid> Children { get; } = new List<Guid>();

        IEnumerable<Guid> IDataObject.Children => Children;

        public IDictionary<Guid, int> TypesByChildren { get; } = new Dictionary<Guid, int>();

        public List<IAccessRecord> Access2 { get; } = new List<IAccessRecord>();

        IEnumerable<IAccessRecord> IDataObject.Access2 => Access2;

        /// <summary>Each person's effective access, as the server works it out.</summary>
        public Dictionary<int, AccessLevel> AccessByPerson { get; } = new Dictionary<int, AccessLevel>();

        /// <summary>The file names of the current version, then the reasons of the snapshots made.</summary>
        public List<string> Files { get; } = new List<string>();

        public List<string> Snapshots { get; } = new List<string>();
    }

    public class MemoryPosition : IPosition
    {
        public MemoryPosition(int position) => Position = position;

        public int Position { get; }
    }

    public class MemoryPerson : IPerson
    {
        public MemoryPerson(int id, bool isAdmin, params int[] positions)
        {
            Id = id;
            IsAdmin = isAdmin;
            Positions = positions.Select(p => new MemoryPosition(p)).ToList();
        }

        public int Id { get; }

        public bool IsAdmin { get; }

        public IEnumerable<IPosition> Positions { get; }
    }

    public class MemoryOrganisationUnit : IOrganisationUnit
    {
        public MemoryOrganisationUnit(int id, string title, params int[] children)
        {
            Id = id;
            Title = title;
            Children = children;
        }

        public int Id { get; }

        public string Title { get; }

        public IEnumerable<int> Children { get; }
    }

    public class MemoryUserState : IUserState
    {
        public MemoryUserState(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }
    }

    public class MemoryRepository : IObjectsRepository
    {
        private readonly IPerson _person;
        private readonly List<IOrganisationUnit> _units;
        private readonly List<IUserState> _states;
        private readonly List<IType> _types;

        public MemoryRepository(IPerson person, IEnumerable<IOrganisationUnit> units, IEnumerable<IUserState> states, IEnumerable<IType> types)
        {
            _person = person;
            _units = units.ToList();
            _states = states.ToList();
            _types = types.ToList();
        }

        public Dictionary<Guid, MemoryObject> Objects { get; } = new Dictionary<Guid, MemoryObject>();

        /// <summary>One person in one department, a folder type holding documents and files, and a root folder.</summary>
        public static MemoryRepository Sample()
        {
            var repository = new MemoryRepository(
                new MemoryPerson(1, false, 11),
                new[] { new MemoryOrganisationUnit(10, "Организация", 11), new MemoryOrganisationUnit(11, "Отдел проектирования") },
                new[] { new MemoryUserState(Guid.NewGuid(), "revit"), new MemoryUserState(SystemStates.TASK_NONE_STATE_ID, "none") },
                new[]
                {
                    new MemoryType(1, "project_folder", "Папка проекта", children: new[] { 2, 3 }),
                    new MemoryType(2, "document", "Документ", new[] { new MemoryAttribute("revit_marker", AttributeType.UserState) }),
                    new MemoryType(3, "File", "Файл"),
                });
            var root = repository.Add(new MemoryObject(Guid.NewGuid(), repository._types[0], "Проект"));
            root.AccessByPerson[1] = AccessLevel.Full;
            return repository;
        }

        public MemoryObject Add(MemoryObject dataObject) => Objects[dataObject.Id] = dataObject;

        public IPerson GetCurrentPerson() => _person;

        public IOrganisationUnit GetOrganisationUnit(int id) => _units.First(u => u.Id == id);

        public IEnumerable<IOrganisationUnit> GetOrganisationUnits() => _units;

        public IEnumerable<IUserState> GetUserStates() => _states;

        public AccessLevel GetCurrentAccess(Guid objectId, int personId)
            => Objects.TryGetValue(objectId, out var o) && o.AccessByPerson.TryGetValue(personId, out var access) ? access : AccessLevel.None;

        public IEnumerable<IType> GetTypes() => _types;

        public IType GetType(string name) => _types.FirstOrDefault(t => t.Name == name) ?? new MemoryType(-1, name, name);

        public string GetStoragePath(Guid objectId) => Path.Combine("Pilot-Storage", Objects[objectId].DisplayName);

        public IEnumerable<IStorageDataObject> GetStorageObjects(IEnumerable<string> paths)
            => Objects.Values.Where(o => paths.Contains(GetStoragePath(o.Id))).Select(o => new StorageObject(o)).ToList();

        /// <summary>The objects known here, each loaded; unknown ids give nothing.</summary>
        public IObservable<IDataObject> SubscribeObjects(IEnumerable<Guid> ids)
            => ids.Where(Objects.ContainsKey).Select(id => (IDataObject)Objects[id]).ToList().ToObservable();

        private class StorageObject : IStorageDataObject
        {
            public StorageObject(MemoryObject dataObject) => DataObject = dataObject;

            public bool IsDirectory => DataObject.Type.Children.Any();

            public IDataObject DataObject { get; }
        }
    }

    public class MemoryModifier : IObjectModifier
    {
        private readonly MemoryRepository _repository;
        private readonly List<Action> _changes = new List<Action>();

        public MemoryModifier(MemoryRepository repository) => _repository = repository;

        public IObjectBuilder Create(Guid id, IDataObject parent, IType type)
        {
            var created = new MemoryObject(id, type, id.ToString());
            _changes.Add(() =>
            {
                _repository.Add(created);
                _repository.Objects[parent.Id].Children.Add(id);
                _repository.Objects[parent.Id].TypesByChildren[id] = type.Id;
            });
            return new Builder(created, _changes);
        }

        public IObjectBuilder CreateById(Guid id, Guid parentId, IType type) => Create(id, _repository.Objects[parentId], type);

        public IObjectBuilder Edit(IDataObject dataObject) => EditById(dataObject.Id);

        public IObjectBuilder EditById(Guid id) => new Builder(_repository.Objects[id], _changes);

        public void DeleteById(Guid id) => _changes.Add(() => _repository.Objects.Remove(id));

        /// <summary>Each object gets the half that points at the other.</summary>
        public void CreateLink(Relation relation1, Relation relation2)
            => _changes.Add(() =>
            {
                _repository.Objects[relation2.TargetId].Relations.Add(relation1);
                _repository.Objects[relation1.TargetId].Relations.Add(relation2);
            });

        /// <summary>Removes the relation and its other half.</summary>
        public void RemoveLink(IDataObject dataObject, IRelation relation)
            => _changes.Add(() =>
            {
                _repository.Objects[dataObject.Id].Relations.Remove(relation);
                if (_repository.Objects.TryGetValue(relation.TargetId, out var target))
                {
                    target.Relations.RemoveAll(r => r.Id == relation.Id);
                }
            });

        public void Apply()
        {
            _changes.ForEach(change => change());
            _changes.Clear();
        }

        private class Builder : IObjectBuilder
        {
            private readonly MemoryObject _object;
            private readonly List<Action> _changes;

            public Builder(MemoryObject dataObject, List<Action> changes)
            {
                _object = dataObject;
                _changes = changes;
            }

            public IDataObject DataObject => _object;

            public IObjectBuilder SetAttribute(string name, string value) => Set(name, value);

            public IObjectBuilder SetAttribute(string name, long value) => Set(name, value);

            public IObjectBuilder SetAttribute(string name, Guid value) => Set(name, value);

            public IObjectBuilder AddFile(string path) => Change(() => _object.Files.Add(Path.GetFileName(path)));

            public IObjectBuilder AddFile(string name, Stream content, DateTime creationTime, DateTime lastAccessTime, DateTime lastWriteTime)
                => Change(() => _object.Files.Add(name));

            public IObjectBuilder CreateFileSnapshot(string reason) => Change(() =>
            {
                _object.Snapshots.Add(reason);
                _object.Files.Clear();
            });

            private IObjectBuilder Set(string name, object value) => Change(() => _object.Attributes[name] = value);

            private IObjectBuilder Change(Action change)
            {
                _changes.Add(change);
                return this;
            }
        }
    }
}
