/*
 * Turns the repository's push-based object subscriptions into tasks. Each query subscribes to the
 * requested ids, keeps only objects in the Loaded state and takes one object per id. A pool thread
 * then blocks until that many objects have arrived.
 */
using Ascon.Pilot.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Ixvero.RevitPrinter.PilotApp.Services
{
    public class SynchroLoader
    {
        private readonly IObjectsRepository _objectsRepository;

        public SynchroLoader(IObjectsRepository objectsRepository)
        {
            _objectsRepository = objectsRepository;
        }

        public async Task<IDataObject> LoadObject(Guid id)
        {
            return await GetObjectsAsync(id);
        }

        public Task<IDataObject> GetObjectsAsync(Guid id)
        {
            var ids = new List<Guid>
            {
                id
            };

            // Distinct by Id drops repeated Loaded notifications for the same object so that they
            // do not count toward Take.
            var observableList = _objectsRepository
                .SubscribeObjects(ids)
                .Where(o => o.State == DataState.Loaded)
                .Distinct(o => o.Id)
                .Take(1)
                .ToList();

            // Wait blocks the started task rather than the caller until Take completes.
            // FirstOrDefault gives null if the stream ends before any loaded object arrives.
            return Task<IDataObject>.Factory.StartNew(() => observableList.Wait().ToList().FirstOrDefault());
        }

        public async Task<List<IDataObject>> LoadObjects(IEnumerable<Guid> ids)
        {
            return await GetObjectsAsync(ids);
        }

        public Task<List<IDataObject>> GetObjectsAsync(IEnumerable<Guid> ids)
        {
            // Duplicates are removed first so that Take counts unique ids. For example, [A, A, B]
            // becomes [A, B], and the stream stops after two loaded objects.
            var idList = ids.Distinct().ToList();
            var observableList = _objectsRepository
                .SubscribeObjects(idList)
                .Where(o => o.State == DataState.Loaded)
                .Distinct(o => o.Id)
                .Take(idList.Count)
                .ToList();

            return Task.Factory.StartNew(() => observableList.Wait().ToList());
        }
    }
}
