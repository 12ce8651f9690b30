/*
 * Icon choices for the views. WarningIcon is the only member.
 */
namespace Ixvero.RevitPrinter.PilotApp.Views
{
    public enum Icon
    {
        WarningIcon
    }
}
