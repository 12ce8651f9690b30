/*
 * Sends a parsed project as JSON to a local service over HTTP. SendToPilot finds candidate ports
 * by scanning the machine's active TCP listeners and lets the injected picker choose when there is
 * more than one. It then blocks until ConnectPilot has posted the data and ReadOrThrowAsync has
 * checked the response. Finding no listener, or getting a non-success status, reaches the caller
 * as an exception, while a null pick only logs and returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixvero.RevitPrinter.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace RpcClient
{
    public class PilotHttpClient
    {
        private class Commands
        {
            public static string Autocad = "9CB0618F-642E-4655-9066-455C9088274B";
            public static string Revit = "B83E7DAF-6CC2-45E9-AB1C-20BD3AF6F19B";
        }

        public static HttpClient Http = new HttpClient();
        private readonly IPilotPicker serviceSelector;
        private readonly ILogger<PilotHttpClient> logger;

        public PilotHttpClient(IPilotPicker serviceSelector, ILogger<PilotHttpClient> logger)
        {
            this.serviceSelector = serviceSelector;
            this.logger = logger;
        }

        public void SendToPilot(ProjectParseResponse data)
        {
            var list = GetActivePilotServices();

            if(list.Count == 0)
            {
                throw new InvalidOperationException("Не найден сервер Ixvero");
            }

            // One port listening on two IPv4 addresses yields two entries, so that case also goes
            // to the picker.
            var service = list.Count > 1
                ? serviceSelector.Select(list)
                : list.First();

            // A null pick sends nothing and raises no exception.
            if(service == null)
            {
                logger.LogInformation("no service pick, abort");

                return;
            }
            logger.LogInformation($"Port pick {service.Port}");
            // Task.Run moves the async work off the caller's synchronization context. GetResult
            // blocks until the work ends and rethrows its exception directly rather than as an
            // AggregateException.
            Task.Run(async () =>
            {
                await ConnectPilot(data, service);
            }).GetAwaiter().GetResult();
        }


        private async Task ConnectPilot(ProjectParseResponse data,
            PilotHostInfoModel serviceInfo,
            CancellationToken cancellationToken = default)
        {
            // A new client is created for each send and disposed after it, so the static Http
            // instance is not used here.
            using var client = new HttpClient
            {
                BaseAddress = new Uri($"http://localhost:{serviceInfo.Port}/api/v1/plugin/save-sheets")
            };

            var json = data.ToJson();

            // The request URI is empty, so it resolves to the client's BaseAddress and the POST
            // goes to the full save-sheets path.
            using (var request = new HttpRequestMessage(HttpMethod.Post, ""))
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                using (var response = await client.SendAsync(request, cancellationToken))
                {
                    await ReadOrThrowAsync<object>(response);
                }
            }    
        }

        public static List<PilotHostInfoModel> GetActivePilotServices()
        {
            var activeTcpListeners = IPGlobalProperties.GetIPGlobalProperties()
                .GetActiveTcpListeners();

            var list = new List<PilotHostInfoModel>();

            foreach (var endPoint in activeTcpListeners)
            {
                // Only IPv4 listeners in the inclusive range 48151 to 48155 count. A listener on
                // 48153 qualifies, while 48150, 48156 or an IPv6 listener does not.
                if (endPoint.Port >= 48151 && endPoint.Port <= 48155 && endPoint.AddressFamily == AddressFamily.InterNetwork)
                {
                    list.Add(new PilotHostInfoModel(endPoint.Port));
                }
            }

            return list;
        }

        private async Task<T> ReadOrThrowAsync<T>(HttpResponseMessage response)
        {
            // The body is read before the status check, and absent content is treated as empty
            // text.
            var responseText = response.Content == null
                ? ""
                : await response.Content.ReadAsStringAsync();

            // The thrown exception carries neither the status code nor the body text.
            if (!response.IsSuccessStatusCode)
                throw new Exception("api call fail");

            return JsonConvert.DeserializeObject<T>(responseText);
        }
    }
}
