using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Extensions.Logging;

namespace Ixvero.RevitPrinter.App;

public static class BootSnapshot
{
    public static void LogStartup(ILogger logger)
    {
        var assembly = Assembly.GetExecutingAssembly();
        var informationalVersion = assembly
            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion;

        var version = informationalVersion ?? assembly.GetName().Version?.ToString();
        var process = Process.GetCurrentProcess();

        var processPath = process.MainModule?.FileName;

        logger.LogInformation(
            "BOOT SNAPSHOT {@BootInfo}",
            new
            {
                Version = version,
                BuildConfiguration = GetBuildConfiguration(),
                ProcessId = process.Id,
                ProcessName = process.ProcessName,
                ProcessPath = processPath,
                ProcessVersion = TryGetFileVersion(processPath),
                OSDescription = RuntimeInformation.OSDescription,
                OSArchitecture = RuntimeInformation.OSArchitecture.ToString(),
                ProcessArchitecture = RuntimeInformation.ProcessArchitecture.ToString(),
                FrameworkDescription = RuntimeInformation.FrameworkDescription,
                CLRVersion = System.Environment.Version.ToString(),
                MachineName = System.Environment.MachineName,
                ProcessorCount = System.Environment.ProcessorCount,
                Is64BitProcess = System.Environment.Is64BitProcess,
                CurrentCulture = CultureInfo.CurrentCulture.Name,
                CurrentUICulture = CultureInfo.CurrentUICulture.Name,
                TimeZone = TimeZoneInfo.Local.DisplayName,
                BaseDirectory = System.AppContext.BaseDirectory,
                IsAdministrator = IsRunningAsAdmin(),
                EnvironmentVariable = System.Environment.GetEnvironmentVariable("APP_ENV")
                                  ?? System.Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT")
                                  ?? "Unknown"
            });
    }

    private static string GetBuildConfiguration()
    {
#if DEBUG
        return "Debug";
#else
            return "Release";
#endif
    }

    private static string? TryGetFileVersion(string? path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            return null;

        return System.Diagnostics.FileVersionInfo.GetVersionInfo(path).FileVersion;
    }

    private static bool IsRunningAsAdmin()
    {
        try
        {
            using var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch
        {
            return false;
        }
    }
}
