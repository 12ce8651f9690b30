/*
 * The three answers a message box can return to its caller.
 */
namespace Ixvero.RevitPrinter.PilotApp.Views
{
    public enum MessageBoxResult
    {
        TryOnce,
        Skip,
        NewDocument
    }
}
