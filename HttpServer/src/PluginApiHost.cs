/*
 * Runs a self-hosted OWIN Web API server whose controllers are built by
 * Microsoft.Extensions.DependencyInjection. Start builds a service collection holding the given
 * app model as a singleton and every non-abstract controller type in the executing assembly as
 * transient. It builds the provider from that collection, then starts the OWIN app, whose startup
 * sets up routing, JSON formatting and the dependency resolver. MsDiWebApiDependencyResolver
 * adapts the provider to Web API, opening one DI scope per request so the controllers resolved
 * there are disposed with it. Dispose stops the server before disposing the provider.
 */
using HttpServer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Owin;
using System;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;

namespace HttpServer
{
    public sealed class PluginApiHost : IDisposable
    {
        private readonly string _baseAddress;
        private readonly IAppModel appModel;
        /// <summary>
        /// Null while stopped; a non-null value means the server is running and makes Start return
        /// at once.
        /// </summary>
        private IDisposable _webApp;
        private ServiceProvider _serviceProvider;

        public PluginApiHost(string baseAddress, IAppModel appModel)
        {
            _baseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
            this.appModel = appModel ?? throw new ArgumentNullException(nameof(appModel));
        }

        public void Start()
        {
            if (_webApp != null)
            {
                return; // already running
            }

            var services = BuildServices();
            // The provider must exist before WebApp.Start, because the startup lambda runs during
            // that call and reads this field. One left by a start that failed is disposed first.
            _serviceProvider?.Dispose();
            _serviceProvider = services.BuildServiceProvider();

            // The lambda runs inside WebApp.Start, so configuration finishes before Start returns;
            // if the call throws, _webApp stays null and a later Start tries again.
            _webApp = WebApp.Start(_baseAddress, app =>
            {
                ConfigureWebApi(app, _serviceProvider);
            });
        }

        private IServiceCollection BuildServices()
        {
            var services = new ServiceCollection();

            // Register the model as a singleton so controllers can receive it
            services.AddSingleton(appModel);

            // Register all ApiControllers in this assembly so they can be resolved from DI
            RegisterControllers(services, Assembly.GetExecutingAssembly());

            return services;
        }

        private static void RegisterControllers(IServiceCollection services, Assembly assembly)
        {
            // Matches types such as PluginController; as transients, each resolution, and so each
            // request scope, gets a new instance.
            var controllerTypes = assembly
                .GetTypes()
                .Where(t => !t.IsAbstract && typeof(IHttpController).IsAssignableFrom(t));

            foreach (var c in controllerTypes)
            {
                services.AddTransient(c);
            }
        }

        private static void ConfigureWebApi(IAppBuilder app, IServiceProvider serviceProvider)
        {
            var config = new HttpConfiguration();

            // Use DI to create controllers and their dependencies
            config.DependencyResolver = new MsDiWebApiDependencyResolver(serviceProvider);

            // Enables the [RoutePrefix]/[Route] attributes, e.g. GET api/v1/plugin/health,
            // alongside the conventional route below.
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/v1/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            var jsonFormatter = config.Formatters.JsonFormatter;
            // Camel case makes PostResponse.Success serialize as "success"; with nulls ignored, a
            // null property such as Message is left out of the JSON.
            jsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            jsonFormatter.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            // With only the JSON formatter left, responses are written as JSON whatever the Accept
            // header asks for.
            config.Formatters.Remove(config.Formatters.XmlFormatter);

            app.UseWebApi(config);
        }

        public void Dispose()
        {
            // The server is stopped first so no in-flight request resolves services from a
            // disposed provider; clearing the fields lets Start run again afterwards.
            _webApp?.Dispose();
            _webApp = null;

            _serviceProvider?.Dispose();
            _serviceProvider = null;
        }
    }

    /// <summary>
    /// Minimal IDependencyResolver implementation that bridges Microsoft.Extensions.DependencyInjection
    /// to ASP.NET Web API (including per-request scopes).
    /// </summary>
    internal class MsDiWebApiDependencyResolver : IDependencyResolver, IDependencyScope, IDisposable
    {
        /// <summary>
        /// For the root resolver this is the application provider; for a scoped resolver it is the
        /// scope's provider.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Null on the root resolver, so its Dispose leaves the provider alone; PluginApiHost
        /// disposes the provider instead.
        /// </summary>
        private readonly IServiceScope _scope;

        public MsDiWebApiDependencyResolver(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        private MsDiWebApiDependencyResolver(IServiceScope scope)
        {
            _scope = scope ?? throw new ArgumentNullException(nameof(scope));
            _serviceProvider = scope.ServiceProvider;
        }

        public IDependencyScope BeginScope()
        {
            // Web API calls this once per request and disposes the returned resolver at request
            // end, which disposes the scope and the transient controllers it created.
            var scope = _serviceProvider.GetRequiredService<IServiceScopeFactory>().CreateScope();
            return new MsDiWebApiDependencyResolver(scope);
        }

        public object GetService(Type serviceType)
        {
            // Returns null for unregistered types, which lets Web API fall back to its built-in
            // services.
            return _serviceProvider.GetService(serviceType);
        }

        public System.Collections.Generic.IEnumerable<object> GetServices(Type serviceType)
        {
            return _serviceProvider.GetServices(serviceType);
        }

        public void Dispose()
        {
            _scope?.Dispose();
        }
    }
}
