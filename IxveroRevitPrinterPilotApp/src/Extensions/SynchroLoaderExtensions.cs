/*
 * Loads an object and then its direct children through SynchroLoader. The awaits use
 * ConfigureAwait(false), so the code after them may run off the caller's context.
 */
using Ixvero.RevitPrinter.PilotApp.Services;
using Ascon.Pilot.SDK;
using System.Collections.Generic;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace Ixvero.RevitPrinter.PilotApp.Extensions
{
    static class SynchroLoaderExtensions
    {
        public static async Task<List<IDataObject>> LoadChildren(this SynchroLoader loader, IDataObject root)
        {
            var children = new List<IDataObject>();
            await loader.LoadObject(root.Id).ConfigureAwait(false);
            // The returned list holds only the loaded children and never includes the root.
            children.AddRange(await loader.LoadObjects(root.Children).ConfigureAwait(false));
            return children;
        }
    }
}
