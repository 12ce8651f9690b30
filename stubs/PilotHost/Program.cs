// Stand-in for the Pilot client, as there is none here: it composes the plug-in assembly with MEF
// beside in-memory stand-ins of the services a client hands to plug-ins, creates the IDataPlugin
// exports (the plug-in's server starts), gives the ISettingsFeature exports their value providers,
// runs until Enter or the end of input, then disposes the container (the plug-in's Dispose stops
// its server). Usage: PilotHost.exe [ClientType] [plug-in assembly].
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Ascon.Pilot.SDK;

namespace PilotHost
{
    public sealed class PilotClient : IDisposable
    {
        private PilotClient(ClientType clientType, string pluginPath)
        {
            var catalog = new TypeCatalog(LoadableTypes(Assembly.LoadFrom(pluginPath)));
            Container = new CompositionContainer(catalog);
            Container.ComposeExportedValue<IClientInfo>(new ClientInfo(clientType));
            Container.ComposeExportedValue<IPilotDialogService>(Dialogs);
            Container.ComposeExportedValue<IObjectsRepository>(Repository);
            Container.ComposeExportedValue<IObjectModifier>(new MemoryModifier(Repository));
            Container.ComposeExportedValue<IPersonalSettings>(Settings);
            Container.ComposeExportedValue<IEventAggregator>(Events);
            Container.ComposeExportedValue<ILicenseManager>(Licenses);
            Container.ComposeExportedValue<IFileProvider>(new FileProvider());
            Container.ComposeExportedValue<IAttributeFormatParser>(new AttributeFormatParser());
        }

        public CompositionContainer Container { get; }

        public DialogService Dialogs { get; } = new DialogService();

        public MemoryRepository Repository { get; } = MemoryRepository.Sample();

        public PersonalSettings Settings { get; } = new PersonalSettings();

        public EventAggregator Events { get; } = new EventAggregator();

        public RefusingLicenseManager Licenses { get; } = new RefusingLicenseManager();

        /// <summary>Loads the plug-in as the client does, and goes online.</summary>
        public static PilotClient Start(ClientType clientType, string pluginPath = null)
        {
            var client = new PilotClient(clientType, pluginPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IxveroRevitPrinterPilotApp.dll"));
            foreach (var plugin in client.Container.GetExportedValues<IDataPlugin>())
            {
                Console.WriteLine($"Plug-in {plugin.GetType().FullName} loaded");
            }

            foreach (var feature in client.Container.GetExportedValues<ISettingsFeature>())
            {
                feature.SetValueProvider(client.Settings.Provider(feature.Key));
                Console.WriteLine($"Settings \"{feature.Title}\" under {feature.Key}");
            }

            client.Events.Publish(new OnlineEventArgs());
            return client;
        }

        public void Dispose()
        {
            Events.Publish(new UnloadedEventArgs());
            Container.Dispose();
        }

        /// <summary>Under Mono the types built on WPF do not load; the others are taken.</summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }

            return types.Where(Loads).ToArray();
        }

        private static bool Loads(Type type)
        {
            try
            {
                const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
                return type != null && type.GetFields(all).All(f => f.FieldType != null) && type.GetProperties(all).All(p => p.PropertyType != null);
            }
            catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException)
            {
                return false;
            }
        }
    }

    internal static class Program
    {
        private static void Main(string[] args)
        {
            var clientType = args.Length > 0 ? (ClientType)Enum.Parse(typeof(ClientType), args[0]) : ClientType.ArchiveClient;
            using (PilotClient.Start(clientType, args.Length > 1 ? Path.GetFullPath(args[1]) : null))
            {
                Console.WriteLine($"Pilot client stand-in ({clientType}) is running; Enter or the end of input stops it.");
                Console.ReadLine();
            }
        }
    }
}
