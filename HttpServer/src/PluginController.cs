/*
 * Exposes the plugin's HTTP endpoints: a health probe, and a POST that passes a deserialized
 * ProjectParseResponse to the injected IAppModel and then reports success.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace HttpServer
{
    [RoutePrefix("api/v1/plugin")]
    public sealed class PluginController : ApiController
    {
        private readonly IAppModel appModel;

        public PluginController(IAppModel appModel)
        {
            this.appModel = appModel;
        }

        [HttpGet]
        [Route("health")]
        public IHttpActionResult Health()
        {
            return Ok(new { status = "ok", utc = DateTime.UtcNow });
        }

        [HttpPost]
        [Route("save-sheets")]
        public IHttpActionResult SaveSheets([FromBody] Ixvero.RevitPrinter.Contracts.ProjectParseResponse request)
        {
            // A missing or unparseable JSON body binds to null and gets a 400 here instead of
            // reaching CreateSheets.
            if (request == null)
            {
                return Content(HttpStatusCode.BadRequest, new ApiError { Code = "invalid_request", Message = "Request body is required." });
            }

            // Runs synchronously within the request; an exception here skips the success response.
            appModel.CreateSheets(request);
                      
            var response = new PostResponse { Success = true, Message = request.FilePath };            
            return Ok(response);
        }
    }

    public sealed class PostResponse
    {
        public bool Success { get; set; }
        /// <summary>
        /// If the request's FilePath is null, this becomes null and the JSON output omits it.
        /// </summary>
        public string Message { get; set; } = "";
    }
}
