/*
 * Covers the HTTP link between the two sides: PluginApiHost serves health and save-sheets requests
 * and passes parsed projects to an IAppModel, while PilotHttpClient and WcfWrapper find a
 * listening host and send to it. RecordingAppModel stands where the Revit model would be and keeps
 * each project it receives, so the tests can check what arrived after the JSON round trip.
 * PortPicker makes the client choose the host on one fixed port. Tests in the PilotPorts
 * collection bind fixed ports, so they run one after another.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Autodesk.Revit.UI;
using HttpServer;
using Ixvero.RevitPrinter.RevitApp;
using Microsoft.Extensions.Logging;
using Ixvero.RevitPrinter.Contracts;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using RpcClient;
using Xunit;

namespace Tests
{
    /// <summary>Tests that listen on the Pilot ports 48151-48155 run one at a time.</summary>
    [CollectionDefinition("PilotPorts", DisableParallelization = true)]
    public class PilotPortsCollection
    {
    }

    /// <summary>
    /// Adds each project passed to CreateSheets to Received in call order, so a test can count the
    /// calls and inspect the parsed parameters and sheets.
    /// </summary>
    public class RecordingAppModel : IAppModel
    {
        public List<ProjectParseResponse> Received { get; } = new List<ProjectParseResponse>();

        public void CreateSheets(ProjectParseResponse request) => Received.Add(request);
    }

    /// <summary>Picks the host on one port, as a user would in the picker.</summary>
    public class PortPicker : IPilotPicker
    {
        private readonly int _port;

        public PortPicker(int port) => _port = port;

        /// <summary>
        /// List.Find gives the first host whose Port matches, or null when no listed host is on
        /// that port.
        /// </summary>
        public PilotHostInfoModel Select(List<PilotHostInfoModel> services) => services.Find(s => s.Port == _port);
    }

    public class PluginApiHostTests
    {
        // Outside the Pilot ports: Mono's listener closes the connection after a 400 itself, and
        // Mono lists the TIME_WAIT that follows as a listener on that port.
        private const string BaseAddress = "http://localhost:48160";

        /// <summary>
        /// Builds a project "model.rvt" with the project parameter "Стадия" = "П" and sheets "1"
        /// and "2", each with TitleBlockId 100 plus its number (101, 102), a PrintedPath such as
        /// "1.pdf" and the sheet parameter "Формат" = "A4".
        /// </summary>
        internal static ProjectParseResponse TwoSheets()
        {
            var project = new ProjectParseResponse { FilePath = "model.rvt" };
            project.Parameters["Стадия"] = "П";
            foreach (var number in new[] { "1", "2" })
            {
                var sheet = new SheetParseResponse { SheetNumber = number, SheetName = "Лист " + number, TitleBlockId = 100 + int.Parse(number), PrintedPath = number + ".pdf" };
                sheet.SheetParameters["Формат"] = "A4";
                project.Sheets.Add(sheet);
            }

            return project;
        }

        [Fact]
        public void HostAnswersHealthAndSaveSheetsAndClosesOnDispose()
        {
            var model = new RecordingAppModel();
            // The host is disposed at the end of this block, and the last assertion checks that
            // disposing it also stops the listener.
            using (var host = new PluginApiHost(BaseAddress, model))
            {
                host.Start();
                using (var http = new HttpClient())
                {
                    var health = JObject.Parse(http.GetStringAsync(BaseAddress + "/api/v1/plugin/health").Result);
                    Assert.Equal("ok", (string)health["status"]);

                    // The project goes over the wire as JSON, so the checks on the received copy
                    // show that parameters and sheet order survive serialization on both sides.
                    var body = new StringContent(TwoSheets().ToJson(), Encoding.UTF8, "application/json");
                    var saved = http.PostAsync(BaseAddress + "/api/v1/plugin/save-sheets", body).Result;
                    Assert.Equal(200, (int)saved.StatusCode);
                    Assert.True((bool)JObject.Parse(saved.Content.ReadAsStringAsync().Result)["success"]);
                    var received = Assert.Single(model.Received);
                    Assert.Equal("П", received.Parameters["Стадия"]);
                    Assert.Equal(new[] { "1", "2" }, received.Sheets.ConvertAll(s => s.SheetNumber));
                    Assert.Equal("A4", received.Sheets[1].SheetParameters["Формат"]);

                    // An empty body must get a 400 with code "invalid_request" and must not reach
                    // the model: Received still holds only the first request.
                    var empty = http.PostAsync(BaseAddress + "/api/v1/plugin/save-sheets", new StringContent("", Encoding.UTF8, "application/json")).Result;
                    Assert.Equal(400, (int)empty.StatusCode);
                    Assert.Equal("invalid_request", (string)JObject.Parse(empty.Content.ReadAsStringAsync().Result)["code"]);
                    Assert.Single(model.Received);
                }
            }

            // With the host disposed, nothing listens on 48160, so a raw TCP connect there is
            // refused.
            Assert.Throws<SocketException>(() => new TcpClient().Connect("127.0.0.1", 48160));
        }
    }

    [Collection("PilotPorts")]
    public class PilotHttpClientTests
    {
        /// <summary>
        /// One test, as the hosts it starts leave connections in TIME_WAIT on their ports, which
        /// Mono lists as listeners: the cases without a listener come first.
        /// </summary>
        [Fact]
        public void SendingFindsTheListeningHostAndFailsWithoutOne()
        {
            var project = PluginApiHostTests.TwoSheets();
            project.Sheets[1].DwgPath = @"0\A102.dwg";
            var client = new PilotHttpClient(new PortPicker(48153), NullLogger<PilotHttpClient>.Instance);
            var logger = new ListLogger<WcfWrapper>();
            var wrapper = new WcfWrapper(client, logger);

            // TIME_WAIT connections left by an earlier run clear within a minute.
            var deadline = DateTime.UtcNow.AddSeconds(70);
            // Polls every 500 ms for up to 70 seconds until no active services are reported; once
            // the deadline passes the test goes on, and the no-listener assertions decide.
            while (PilotHttpClient.GetActivePilotServices().Count > 0 && DateTime.UtcNow < deadline)
            {
                System.Threading.Thread.Sleep(500);
            }

            // Without a listener the client throws, while the wrapper catches the failure, logs it
            // once at Error level and shows a TaskDialog.
            Assert.Throws<InvalidOperationException>(() => client.SendToPilot(project));
            var shown = new List<TaskDialog>();
            // TaskDialog.Answer is a static hook shared by all tests, so the recording answer is
            // swapped back to the default one in finally, even if Send throws.
            TaskDialog.Answer = dialog => { shown.Add(dialog); return dialog.DefaultButton; };
            try
            {
                wrapper.Send(project);
            }
            finally
            {
                TaskDialog.Answer = dialog => dialog.DefaultButton;
            }

            Assert.Equal(LogLevel.Error, Assert.Single(logger.Entries).Level);
            Assert.Equal("Не найден сервер Ixvero", Assert.Single(shown).MainContent);

            var model = new RecordingAppModel();
            using (var host = new PluginApiHost("http://localhost:48153", model))
            {
                host.Start();
                // Both sends reach the host: the first comes straight from the client and the
                // second goes through the wrapper.
                client.SendToPilot(project);
                wrapper.Send(project);
            }

            // Received[0] comes from the direct send and Received[1] from the wrapper; on sheet
            // "2" both PrintedPath and the DwgPath set above arrive unchanged.
            Assert.Equal(2, model.Received.Count);
            Assert.Equal(new[] { "1", "2" }, model.Received[0].Sheets.ConvertAll(s => s.SheetNumber));
            var sent = model.Received[1].Sheets[1];
            Assert.Equal("2.pdf", sent.PrintedPath);
            Assert.Equal(@"0\A102.dwg", sent.DwgPath);
            // The successful sends add no log entry beside the error logged earlier.
            Assert.Single(logger.Entries);
        }
    }
}
