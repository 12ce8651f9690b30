/*
 * Logging contract with a covariant type parameter, so adapters can stand in across types.
 */
namespace Ixvero.RevitPrinter.Contracts
{
    public interface ILoggerAdapter<out T>
    {
        void Info(string message, params object[] param);
    }
}
