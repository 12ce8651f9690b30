using Ixvero.RevitPrinter.Contracts;
using Microsoft.Extensions.Logging;
using RpcClient;

namespace Ixvero.RevitPrinter.RevitApp
{
    public class WcfWrapper(PilotHttpClient pilotWcfClient, ILogger<WcfWrapper> logger) : IRpcClient
    {
        private readonly PilotHttpClient pilotWcfClient = pilotWcfClient;
        private readonly ILogger<WcfWrapper> logger = logger;

        /// <summary>
        /// Swallows every failure after logging, so callers never learn a send failed.
        /// </summary>
        public void Send(ProjectParseResponse data)
        {
            try
            {
                pilotWcfClient.SendToPilot(data);
            } 
            catch (Exception ex)
            {
                logger.LogError(ex, "Sending error");
            }
        }
    }
}
