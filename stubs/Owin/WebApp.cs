// Stand-in for the OWIN hosting pieces that PluginApiHost calls (Owin.IAppBuilder,
// Microsoft.Owin.Hosting.WebApp.Start and the UseWebApi extension), which are not served here.
// It serves the URL with HttpListener and hands each request to ASP.NET Web API's HttpServer.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Dispatcher;

namespace Owin
{
    public interface IAppBuilder
    {
    }

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            // The real UseWebApi leaves Web API's controller type resolver alone; this one swaps
            // in a resolver that passes over types failing to load.
            configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new LoadableControllerTypeResolver());
            ((Microsoft.Owin.Hosting.WebApp)app).Server = new HttpServer(configuration);
            return app;
        }

        /// <summary>
        /// Web API looks for controllers in every loaded assembly; under Mono a type built on WPF
        /// fails to load there, and is passed over like any type that is no controller.
        /// </summary>
        private sealed class LoadableControllerTypeResolver : DefaultHttpControllerTypeResolver
        {
            private readonly Predicate<Type> _isController;

            public LoadableControllerTypeResolver() => _isController = base.IsControllerTypePredicate;

            protected override Predicate<Type> IsControllerTypePredicate => IsLoadableController;

            private bool IsLoadableController(Type type)
            {
                try
                {
                    return _isController(type);
                }
                catch (TypeLoadException)
                {
                    return false;
                }
            }
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    using global::Owin;

    public sealed class WebApp : IAppBuilder, IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        private WebApp()
        {
        }

        internal HttpServer Server { get; set; }

        public static IDisposable Start(string url, Action<IAppBuilder> startup)
        {
            var app = new WebApp();
            startup(app);
            app._listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            app._listener.Start();
            Task.Run(app.AcceptLoop);
            return app;
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            var body = new MemoryStream();
            await context.Request.InputStream.CopyToAsync(body);
            var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url)
            {
                Content = new ByteArrayContent(body.ToArray())
            };
            foreach (var name in context.Request.Headers.AllKeys)
            {
                var values = context.Request.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values))
                {
                    request.Content.Headers.TryAddWithoutValidation(name, values);
                }
            }

            var response = context.Response;
            try
            {
                using (var invoker = new HttpMessageInvoker(Server, false))
                using (var answer = await invoker.SendAsync(request, default))
                {
                    response.StatusCode = (int)answer.StatusCode;
                    var bytes = answer.Content == null ? new byte[0] : await answer.Content.ReadAsByteArrayAsync();
                    // Only the status, Content-Type, length and body reach the client; other
                    // response headers are dropped, unlike Katana's Web API adapter, which copies
                    // them.
                    if (answer.Content?.Headers.ContentType != null)
                    {
                        response.ContentType = answer.Content.Headers.ContentType.ToString();
                    }

                    response.ContentLength64 = bytes.Length;
                    await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
            Server?.Dispose();
        }
    }
}
