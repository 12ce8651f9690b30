/*
 * Groups the Pilot SDK services into one object: attribute parser, dialogs, files, object
 * modifier, personal settings and repository.
 */
using Ascon.Pilot.SDK;

// ReSharper disable once CheckNamespace
namespace Ixvero.RevitPrinter.PilotApp.Services
{
    public interface IPilotServices
    {
        IAttributeFormatParser AttributeFormatParser { get; }
        IPilotDialogService DialogService { get; }
        IFileProvider FileProvider { get; }
        IObjectModifier Modifier { get; }
        IPersonalSettings PersonalSettings { get; }
        IObjectsRepository Repository { get; }
    }
}
