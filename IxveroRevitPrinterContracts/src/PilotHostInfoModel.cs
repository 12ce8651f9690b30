/*
 * Immutable host descriptor whose constructor derives the local HTTP print endpoint from the port,
 * so address and port always agree.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public class PilotHostInfoModel
    {
        public PilotHostInfoModel(int port)
        {
            EndPointAddress = $"http://localhost:{port}/api/v1/plugin/print-sheets";
            Port = port;
        }

        public string EndPointAddress { get; }
        public int Port { get; }
    }
}
