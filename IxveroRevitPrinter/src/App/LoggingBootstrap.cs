/*
 * Creates a Serilog logger that writes every level from Verbose up to a text file at
 * AppPaths.LogsFile. The file rolls daily, and each file is capped at 1_073_741_824 bytes, which
 * is 1024³ or 1 GiB.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;

namespace Ixvero.RevitPrinter.App;

public static class LoggingBootstrap
{
    public static Logger Initialize()
    {
        return new LoggerConfiguration()
            .MinimumLevel.Verbose()
            .WriteTo.File(
                path: AppPaths.LogsFile,
                restrictedToMinimumLevel: LogEventLevel.Verbose,
                outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss.fff} {Level:u3}] {SourceContext}:{NewLine}{Message:lj} {NewLine}{Exception}",
                fileSizeLimitBytes: 1_073_741_824,
                rollingInterval: RollingInterval.Day
            )
            .CreateLogger();
    }
}
