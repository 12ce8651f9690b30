/*
 * Contract for a license check that returns a boolean result.
 */
namespace Ixvero.RevitPrinter.PilotApp.Interfaces
{
    public interface ILicenser
    {
        bool GetLicense();
    }
}
