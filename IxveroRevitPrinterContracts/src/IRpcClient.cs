/*
 * Single-method contract that sends a parsed project response onward.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public interface IRpcClient
    {
        void Send(ProjectParseResponse data);
    }
}
