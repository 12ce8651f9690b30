/*
 * Gathers six Pilot SDK services into one MEF export. The container builds the class through its
 * importing constructor, and consumers import IPilotServices to reach the repository, modifier,
 * dialogs, parsers, files and settings through read-only properties.
 */
using System.ComponentModel.Composition;
using Ascon.Pilot.SDK;

namespace Ixvero.RevitPrinter.PilotApp.Services
{
    [Export(typeof(IPilotServices))]
    class PilotServices : IPilotServices
    {
        /// <summary>
        /// MEF resolves each parameter from the container's exports when it creates this part, and
        /// composition of this part fails if any of them has no export.
        /// </summary>
        [ImportingConstructor]
        public PilotServices(IObjectsRepository repository, IObjectModifier modifier, IPilotDialogService dialogService, IAttributeFormatParser attributeFormatParser, IFileProvider fileProvider, IPersonalSettings personalSettings)
        {
            Repository = repository;
            Modifier = modifier;
            DialogService = dialogService;
            AttributeFormatParser = attributeFormatParser;
            FileProvider = fileProvider;
            PersonalSettings = personalSettings;
        }

        public IAttributeFormatParser AttributeFormatParser { get; }
        public IPilotDialogService DialogService { get; }
        public IFileProvider FileProvider { get; }
        public IObjectModifier Modifier { get; }
        public IPersonalSettings PersonalSettings { get; }
        public IObjectsRepository Repository { get; }
    }
}
