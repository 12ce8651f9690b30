/*
 * Defines where the print target configuration is obtained, behind one Load method.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public interface IPrintTargetConfigurationStore
    {
        PrintTargetConfiguration Load();
    }
}
