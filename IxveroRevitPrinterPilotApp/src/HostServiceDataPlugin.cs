/*
 * Starts a local HTTP host from a MEF-exported Pilot data plugin, doing it as soon as the plugin
 * is constructed. After logging the running assembly's full name and location, the constructor
 * builds the host around an AppModel that wraps the imported XPS saver. It starts the host and
 * shows a balloon with the address. The port depends on the Pilot client type, so several clients
 * on one machine can each run their own host. The host lives until Dispose releases it.
 */
namespace Ixvero.RevitPrinter.PilotApp
{
    using System.ComponentModel.Composition;
    using System.Reflection;

    using Ascon.Pilot.SDK;

    using HttpServer;

    using Interfaces;

    using NLog;

    using Extensions;

    [Export(typeof(IDataPlugin))]
    internal class HostServiceDataPlugin : IDataPlugin
    {
        private readonly IClientInfo _clientInfo;
        private readonly IPilotDialogService _dialogService;
        private readonly IXpsSaver xpsSaver;

        private readonly ILogger _logger;
        private PluginApiHost host;

        [ImportingConstructor]
        internal HostServiceDataPlugin(IClientInfo clientInfo, IPilotDialogService dialogService, IXpsSaver xpsSaver)
        {
            _clientInfo = clientInfo;
            _dialogService = dialogService;
            this.xpsSaver = xpsSaver;
            _logger = LogManager.GetCurrentClassLogger();
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.FullName;
            var assemblyLocation = assembly.Location;
            _logger.Info("Запущен модуль. Assembly: {Fullname}. Location: {Location}", assemblyName, assemblyLocation);
            // StartHost reads _clientInfo, _dialogService and xpsSaver, so it has to run after all
            // three are assigned above.
            host = StartHost();
        }

        private PluginApiHost StartHost()
        {
            var clientType = _clientInfo.GetClientType();
            var clientTypeNumber = clientType.GetClientNumber();
            _logger.Info("Создание хоста на 4815{ClientTypeNumber} порту", clientTypeNumber);

            // Для нескольких клиентов свой порт
            var host = new PluginApiHost($"http://localhost:4815{clientTypeNumber}", new AppModel(xpsSaver));
            host.Start();

            _dialogService.ShowBalloon("Сервер Ixvero", $"Открыт по адресу http://localhost:4815{clientTypeNumber}",
                Ascon.Pilot.SDK.PilotBalloonIcon.Info);

            return host;
        }

        public void Dispose()
        {
            // Releases the host that the constructor started; it is the only cleanup this plugin
            // performs.
            host.Dispose();
        }
    }
}
