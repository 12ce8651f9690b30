/*
 * Wraps an ILogger<T> behind ILoggerAdapter<T> and passes each Info call on as an
 * information-level message template with its arguments.
 */
using Microsoft.Extensions.Logging;
using Ixvero.RevitPrinter.Contracts; 

namespace Ixvero.RevitPrinter.App
{
    public class LoggerAdapter<T> : ILoggerAdapter<T>
    {
        private ILogger<T> _logger;

        public LoggerAdapter(ILogger<T> logger)
        {
            _logger = logger;
        }

        public void Info(string message, params object[] param)
        {
            _logger.LogInformation(message, param);
        }
    }
}
