/*
 * Builds a text report of every assembly loaded in the current AppDomain, sorted by simple name.
 * Each entry gives the version, culture, public key token, file location and GAC flag.
 * WriteLoadedAssembliesToFile writes the same report to a path and replaces any file already
 * there.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Ixvero.RevitPrinter.App;

/// <summary>Diagnostics for assembly/version conflicts inside Revit: lists which assemblies actually got loaded.</summary>
public static class AssemblyDebug
{
    public static string DumpLoadedAssemblies()
    {
        var loaded = AppDomain.CurrentDomain.GetAssemblies()
            .OrderBy(a => a.GetName().Name)
            .ToArray();

        var builder = new StringBuilder();
        builder.AppendLine("=== Loaded assemblies ===");

        foreach (var assembly in loaded)
        {
            var name = assembly.GetName();

            string location;
            try
            {
                // Dynamic and in-memory assemblies report an empty Location, so a placeholder is
                // written instead. The catch handles a Location getter that throws, so one bad
                // assembly cannot stop the whole dump.
                location = string.IsNullOrWhiteSpace(assembly.Location)
                    ? "<dynamic/no location>"
                    : assembly.Location;
            }
            catch
            {
                location = "<unavailable>";
            }

            builder.AppendLine($"{name.Name}");
            builder.AppendLine($"  Version:    {name.Version}");
            builder.AppendLine($"  Culture:    {(string.IsNullOrEmpty(name.CultureName) ? "neutral" : name.CultureName)}");
            builder.AppendLine($"  PKT:        {ToPublicKeyToken(name)}");
            builder.AppendLine($"  Location:   {location}");
            builder.AppendLine($"  From GAC:   {IsFromGac(assembly)}");
            builder.AppendLine();
        }

        return builder.ToString();
    }

    public static void WriteLoadedAssembliesToFile(string path)
    {
        File.WriteAllText(path, DumpLoadedAssemblies());
    }

    private static string ToPublicKeyToken(AssemblyName name)
    {
        var token = name.GetPublicKeyToken();

        if (token == null || token.Length == 0)
            return "<none>";

        // Formats the token as lowercase hex with no separators: bytes 0xAB, 0x01 become "AB-01"
        // from BitConverter and then "ab01".
        return BitConverter.ToString(token).Replace("-", "").ToLowerInvariant();
    }

    private static bool IsFromGac(Assembly assembly)
    {
        try
        {
            return assembly.GlobalAssemblyCache;
        }
        catch
        {
            // If the property throws, the assembly is reported as not from the GAC and the dump
            // goes on.
            return false;
        }
    }
}
