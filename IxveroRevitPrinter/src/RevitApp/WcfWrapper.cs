using Autodesk.Revit.UI;
using Ixvero.RevitPrinter.Contracts;
using Microsoft.Extensions.Logging;
using RpcClient;

namespace Ixvero.RevitPrinter.RevitApp
{
    public class WcfWrapper(PilotHttpClient pilotHttpClient, ILogger<WcfWrapper> logger) : IRpcClient
    {
        private readonly PilotHttpClient pilotHttpClient = pilotHttpClient;
        private readonly ILogger<WcfWrapper> logger = logger;

        /// <summary>
        /// Logs a failed send and tells the user in a dialog; the caller goes on as before.
        /// </summary>
        public void Send(ProjectParseResponse data)
        {
            try
            {
                pilotHttpClient.SendToPilot(data);
            } 
            catch (Exception ex)
            {
                logger.LogError(ex, "Sending error");
                using var td = new TaskDialog("Ошибка отправки") { MainInstruction = "Листы не отправлены в Pilot", MainContent = ex.Message };
                td.Show();
            }
        }
    }
}
