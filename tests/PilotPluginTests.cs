/*
 * Tests the plugin that runs inside the Pilot client. It is started through the PilotHost client,
 * which opens its HTTP port and takes a licence. Licenser and LicenseManagerObserver react to a
 * refusing licence manager. Extension methods set the revit marker, read access levels, relink
 * objects and load children. The object tests work on a MemoryRepository built by Repository.
 * Edits made through MemoryModifier are checked only after Apply is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Ascon.Pilot.SDK;
using Ixvero.RevitPrinter.PilotApp.Extensions;
using Ixvero.RevitPrinter.PilotApp.License;
using Ixvero.RevitPrinter.PilotApp.Observers;
using Ixvero.RevitPrinter.PilotApp.Services;
using Newtonsoft.Json.Linq;
using PilotHost;
using Xunit;

namespace Tests
{
    [Collection("PilotPorts")]
    public class PilotPluginStartTests
    {
        /// <summary>
        /// Starting an ArchiveClient loads the plugin, which listens on 48151 and announces the
        /// address in a balloon. Disposing the client must close that port and release the licence
        /// exactly once.
        /// </summary>
        [Fact]
        public void PluginServesItsClientPortUntilTheClientDisposesIt()
        {
            var client = PilotClient.Start(Ascon.Pilot.SDK.ClientType.ArchiveClient);
            try
            {
                using (var http = new HttpClient())
                {
                    var health = JObject.Parse(http.GetStringAsync("http://localhost:48151/api/v1/plugin/health").Result);
                    Assert.Equal("ok", (string)health["status"]);
                }

                Assert.Contains("Сервер Ixvero: Открыт по адресу http://localhost:48151", client.Dialogs.Balloons);
            }
            finally
            {
                client.Dispose();
            }

            // Released holds one entry, 617, so the licence taken at start is released once, on
            // dispose.
            Assert.Throws<SocketException>(() => new TcpClient().Connect("127.0.0.1", 48151));
            Assert.Equal(new[] { 617 }, client.Licenses.Released);
        }
    }

    public class PilotPluginTests
    {
        /// <summary>
        /// The id of the user state named "revit"; it is random per run, so the marker test can
        /// only pass if the state is looked up by name.
        /// </summary>
        private static readonly Guid RevitState = Guid.NewGuid();

        /// <summary>
        /// The unit tree has 1 over 2 and 3, and 2 over 21. It has the states "draft" and "revit"
        /// and one "document" type. That type has two user-state attributes, revit_marker and
        /// state, and one string attribute, code.
        /// </summary>
        private static MemoryRepository Repository(IPerson person) => new MemoryRepository(
            person,
            new[] { new MemoryOrganisationUnit(1, "Организация", 2, 3), new MemoryOrganisationUnit(2, "Отдел", 21), new MemoryOrganisationUnit(21, "Инженер"), new MemoryOrganisationUnit(3, "Бухгалтерия") },
            new[] { new MemoryUserState(Guid.NewGuid(), "draft"), new MemoryUserState(RevitState, "revit") },
            new[] { new MemoryType(2, "document", "Документ", new[] { new MemoryAttribute("revit_marker", AttributeType.UserState), new MemoryAttribute("state", AttributeType.UserState), new MemoryAttribute("code", AttributeType.String) }) });

        /// <summary>
        /// Adds a fresh object of the "document" type with a new Guid to the repository and returns
        /// it.
        /// </summary>
        private static MemoryObject Document(MemoryRepository repository, string name)
            => repository.Add(new MemoryObject(Guid.NewGuid(), repository.GetType("document"), name));

        /// <summary>
        /// The relation's Name is its id as text; Type defaults to Link.
        /// </summary>
        private static Relation Link(Guid id, Guid target, ObjectRelationType type = ObjectRelationType.Link)
            => new Relation { Id = id, Type = type, Name = id.ToString(), TargetId = target };

        /// <summary>
        /// Each licence request to the refusing manager is counted in Consumed: one when the
        /// Licenser is built and one after the online event. After unload the licence is released
        /// once, and a later online event requests nothing more.
        /// </summary>
        [Fact]
        public void LicenceStaysRefusedAndIsReleasedOnUnload()
        {
            var manager = new RefusingLicenseManager();
            var events = new EventAggregator();
            var licenser = new Licenser(manager, events);
            Assert.False(licenser.GetLicense());

            events.Publish(new OnlineEventArgs());
            Assert.False(licenser.GetLicense());
            Assert.Equal(new[] { 617, 617 }, manager.Consumed);

            var results = new List<bool>();
            using (var done = new ManualResetEventSlim())
            {
                // The observer reports false through its callback when the manager fails. The
                // callback may come on another thread, so the test waits up to five seconds for
                // the event.
                new LicenseManagerObserver(result => { results.Add(result); done.Set(); }, () => { }, manager).OnError(new Exception("сбой"));
                Assert.True(done.Wait(5000));
            }

            Assert.Equal(new[] { false }, results);

            events.Publish(new UnloadedEventArgs());
            Assert.Equal(new[] { 617 }, manager.Released);
            events.Publish(new OnlineEventArgs());
            Assert.Equal(2, manager.Consumed.Count);
        }

        /// <summary>
        /// Only revit_marker gets the "revit" state id. The other user-state attribute, state,
        /// stays unset, so the document ends with one attribute.
        /// </summary>
        [Fact]
        public void RevitMarkerIsSetOnRevitMarkerAttributesOnly()
        {
            var repository = Repository(new MemoryPerson(7, false, 21));
            var document = Document(repository, "Лист 1");
            var modifier = new MemoryModifier(repository);

            modifier.Edit(document).SetRevitMarker(repository);
            modifier.Apply();

            Assert.Equal(RevitState, Assert.Single(document.Attributes, a => a.Key == "revit_marker").Value);
            Assert.Single(document.Attributes);
        }

        /// <summary>
        /// Person 7 sits in unit 21, so the units on the way up are 21, 2 and 1. This gives View
        /// from 1 and Edit from 2, but not Create from unit 3, which is off that path.
        /// GetMyCurrentAccess instead reads the person's own entry, Create. Person 8, built with
        /// the flag set and with Full in AccessByPerson, gets Full.
        /// </summary>
        [Fact]
        public void AccessIsFullForAdminsElseTheUnionOfThePositionsThroughTheUnitTree()
        {
            var repository = Repository(new MemoryPerson(7, false, 21));
            var document = Document(repository, "Лист 1");
            document.Access2.AddRange(new[] { new MemoryAccessRecord(1, AccessLevel.View), new MemoryAccessRecord(2, AccessLevel.Edit), new MemoryAccessRecord(3, AccessLevel.Create) });
            document.AccessByPerson[7] = AccessLevel.Create;
            document.AccessByPerson[8] = AccessLevel.Full;

            Assert.Equal(AccessLevel.View | AccessLevel.Edit, repository.GetMyAccessLevel(document));
            Assert.Equal(AccessLevel.Create, repository.GetMyCurrentAccess(document));
            Assert.Equal(AccessLevel.Full, Repository(new MemoryPerson(8, true)).GetMyAccessLevel(document));
        }

        /// <summary>
        /// Before the call, the sheet and oldDwg link each other with the shared id "old", and the
        /// sheet also has a Custom relation to dwg. ReCreateLink removes both halves of the old
        /// pair and adds a new Link pair whose two halves share one id. It keeps the Custom
        /// relation, so the sheet ends with 2 relations.
        /// </summary>
        [Fact]
        public void ReCreateLinkReplacesTheObjectsLinksWithOnePair()
        {
            var repository = Repository(new MemoryPerson(7, false, 21));
            var (sheet, dwg, oldDwg) = (Document(repository, "Лист"), Document(repository, "Новый dwg"), Document(repository, "Старый dwg"));
            var old = Guid.NewGuid();
            sheet.Relations.AddRange(new[] { Link(old, oldDwg.Id), Link(Guid.NewGuid(), dwg.Id, ObjectRelationType.Custom) });
            oldDwg.Relations.Add(Link(old, sheet.Id));
            var modifier = new MemoryModifier(repository);

            modifier.ReCreateLink(sheet.Id, dwg.Id);
            modifier.Apply();

            var link = Assert.Single(sheet.Relations, r => r.Type == ObjectRelationType.Link);
            Assert.Equal(dwg.Id, link.TargetId);
            Assert.Equal(2, sheet.Relations.Count);
            var back = Assert.Single(dwg.Relations);
            Assert.Equal((link.Id, sheet.Id), (back.Id, back.TargetId));
            Assert.Empty(oldDwg.Relations);
        }

        [Fact]
        public void LoadChildrenGivesTheFoldersLoadedChildren()
        {
            var repository = Repository(new MemoryPerson(7, false, 21));
            var folder = Document(repository, "Папка");
            var children = new[] { Document(repository, "Лист 1"), Document(repository, "Лист 2") };
            folder.Children.AddRange(children.Select(c => c.Id));

            // Result blocks until the loader's task finishes. The ids are compared sorted, so the
            // order of the loaded children does not matter.
            var loaded = new SynchroLoader(repository).LoadChildren(folder).Result;

            Assert.Equal(children.Select(c => c.Id).OrderBy(id => id), loaded.Select(o => o.Id).OrderBy(id => id));
        }
    }
}
