using System;
using System.IO;

namespace Ixvero.RevitPrinter.App;

/// <summary>
/// Where runtime files live. One place, so settings and logs are findable.
/// </summary>
public static class AppPaths
{
    /// <summary>The settings file (<c>%LOCALAPPDATA%\Ixvero\RevitPrinter\user-settings.json</c>).</summary>
    public static string SettingsFile => Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
        "Ixvero", "RevitPrinter", "user-settings.json");

    /// <summary>
    /// The primary log file (<c>%LOCALAPPDATA%\Ixvero\RevitPrinter\logs\logs.txt</c>).
    /// The logger appends the daily roll suffix, so files appear as <c>logs20260520.txt</c>.
    /// </summary>
    public static string LogsFile => Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
        "Ixvero", "RevitPrinter", "logs", "logs.txt");
}
