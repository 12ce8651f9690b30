/*
 * Answers access and lookup questions against the Pilot repository for the current user.
 * GetMyAccessLevel combines rights from every position the person holds. For each position, it ORs
 * the levels of the object's access records whose organisation unit contains that position
 * somewhere in its subtree. GetMyCurrentAccess instead asks the repository directly for the
 * person's current access to the object id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.Extensions
{
    static class ObjectsRepositoryExtensions
    {
        public static AccessLevel GetMyAccessLevel(this IObjectsRepository repo, IDataObject element)
        {
            var result = AccessLevel.None;
            var person = repo.GetCurrentPerson();
            // Administrators skip the per-position check and always get Full access.
            if (person.IsAdmin)
            {
                return AccessLevel.Full;
            }

            // A person with no positions gets None, the starting value.
            foreach (var position in person.Positions)
            {
                result |= GetAccessLevel(repo, element, position.Position);
            }
            return result;
        }
        public static AccessLevel GetMyCurrentAccess(this IObjectsRepository repository, IDataObject element)
        {
            var person = repository.GetCurrentPerson();
            return repository.GetCurrentAccess(element.Id, person.Id);
        }

        public static Guid[] GetStorageObjectsIdsByPathsOrDefault(this IObjectsRepository repository, params string[] paths)
        {
            var collection = repository.GetStorageObjects(paths);
            if (!collection.Any())
            {
                // When nothing is found, the result is an array of Guid.Empty, one per requested
                // path. Otherwise it holds only the ids of the objects that were found, so its
                // length can differ from paths.
                return new Guid[paths.Length];
            }

            return collection.Select(x => x.DataObject.Id).ToArray();
        }

        private static AccessLevel GetAccessLevel(this IObjectsRepository repository, IDataObject element, int positionId)
        {
            // The unit dictionary is rebuilt on every call, which means once per position of the
            // person.
            var organisationUnits = repository.GetOrganisationUnits().ToDictionary(k => k.Id);
            return GetAccessRecordsForPosition(element, positionId, organisationUnits).Aggregate(AccessLevel.None, (current, item) => current | item.Access.AccessLevel);
        }

        private static IEnumerable<IAccessRecord> GetAccessRecordsForPosition(IDataObject obj, int positionId, IDictionary<int, IOrganisationUnit> organisationUnits)
        {
            return obj.Access2.Where(x => positionId.BelongsTo(x.OrgUnitId, organisationUnits));
        }

        /// <summary>
        /// Depth-first walk down from the record's unit through Children. For example, if unit 5
        /// has child 12 and 12 is the position, then BelongsTo(12, 5) is true. Ids missing from the
        /// dictionary add no children.
        /// </summary>
        private static bool BelongsTo(this int position, int organisationUnit, IDictionary<int, IOrganisationUnit> organisationUnits)
        {
            var units = new Stack<int>();
            units.Push(organisationUnit);
            while (units.Count > 0)
            {
                var unitPos = units.Pop();
                if (position == unitPos)
                    return true;
                if (organisationUnits.TryGetValue(unitPos, out var unit))
                {
                    foreach (var child in unit.Children)
                    {
                        units.Push(child);
                    }
                }
            }
            return false;
        }
    }
}
