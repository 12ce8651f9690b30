/*
 * Passes each sheet-creation request it receives straight to the injected XPS saver, holding no
 * state or logic of its own.
 */
namespace Ixvero.RevitPrinter.PilotApp
{
    using Interfaces;

    using Contracts;
    using HttpServer;

    public class AppModel : IAppModel
    {
        private IXpsSaver xpsSaver;

        public AppModel(IXpsSaver xpsSaver)
        {
            this.xpsSaver = xpsSaver;
        }

        public void CreateSheets(ProjectParseResponse request)
        {
            xpsSaver.Save(request);
        }
    }

}
