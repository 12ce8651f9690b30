/*
 * Sets up dependency injection for one run. ConfigureServices replaces the global Serilog logger,
 * registers logging and, when window is true, the UI types and the JSON settings store, then runs
 * the caller's own registrations. Configure must be called after it, because it builds the
 * provider from that collection.
 */
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System;
using Ixvero.RevitPrinter.Contracts;
using Microsoft.Extensions.Logging;
using Ixvero.RevitPrinter.Ui.SheetSelect;

namespace Ixvero.RevitPrinter.App
{
    public class Startup
    {
        private ServiceCollection services;

        public void ConfigureServices(Action<ServiceCollection> configure, bool window)
        {
            Log.Logger = LoggingBootstrap.Initialize();

            services = new ServiceCollection();
            // With dispose: false, disposing the provider leaves the static Log.Logger open.
            services.AddLogging(b => b.ClearProviders().AddSerilog(dispose: false));

            if (window)
            {
                services.AddTransient(typeof(ILoggerAdapter<>), typeof(LoggerAdapter<>));
                services.AddSingleton<global::Ui.MainWindow>();
                services.AddTransient<global::Ui.SheetsSelect>();
                services.AddTransient<ViewModel>();

                services.AddSingleton<IUserSettingsStore>(new JsonUserSettingsStore(AppPaths.SettingsFile));
                services.AddTransient<UiApi>();
            }

            configure.Invoke(services);
        }

        public IServiceProvider Configure()
        {
            // Passing true turns on scope validation, so resolving a scoped service from the root
            // provider throws.
            return services.BuildServiceProvider(true);
        }
    }
}
