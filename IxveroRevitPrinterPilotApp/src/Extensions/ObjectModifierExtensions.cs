/*
 * Extension methods that link two Pilot objects with a pair of Link relations. Both relations
 * share one new Guid as Id and its string form as Name, and differ only in TargetId. ReCreateLink
 * first opens the first object for editing through EditById and removes each of its Link
 * relations, then adds a fresh pair the same way.
 */
using System;
using System.Linq;
using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.Extensions
{
    static class ObjectModifierExtensions
    {
        public static void CreateLink(this IObjectModifier modifier, Guid id1, Guid id2)
        {
            var linkId = Guid.NewGuid();
            var linkName = linkId.ToString();

            // rel1 targets id1 and rel2 targets id2, and they share Id and Name, so the two are
            // passed together as one link.
            var rel1 = new Relation
            {
                Id = linkId,
                Type = ObjectRelationType.Link,
                Name = linkName,
                TargetId = id1
            };
            var rel2 = new Relation
            {
                Id = linkId,
                Type = ObjectRelationType.Link,
                Name = linkName,
                TargetId = id2
            };
            modifier.CreateLink(rel1, rel2);
        }
        /// <summary>
        /// Delegates to the Guid overload, so each call makes a new link id even for objects
        /// already linked.
        /// </summary>
        public static void CreateLink(this IObjectModifier modifier, IDataObject obj1, IDataObject obj2)
        {
            modifier.CreateLink(obj1.Id, obj2.Id);
        }
        public static void ReCreateLink(this IObjectModifier modifier, Guid id1, Guid id2)
        {
            var builder = modifier.EditById(id1);
            var dataObject = builder.DataObject;
            // Only Link-type relations on the first object are removed. Other relation types are
            // kept, and the second object's relations are not touched here.
            var rels = dataObject.Relations.Where(x => x.Type == ObjectRelationType.Link);
            foreach (var rel in rels)
            {
                modifier.RemoveLink(dataObject, rel);
            }
            var linkId = Guid.NewGuid();
            var linkName = linkId.ToString();

            var rel1 = new Relation
            {
                Id = linkId,
                Type = ObjectRelationType.Link,
                Name = linkName,
                TargetId = id1
            };
            var rel2 = new Relation
            {
                Id = linkId,
                Type = ObjectRelationType.Link,
                Name = linkName,
                TargetId = id2
            };
            modifier.CreateLink(rel1, rel2);
        }
    }
}
