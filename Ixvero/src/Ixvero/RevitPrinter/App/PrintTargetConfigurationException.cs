/*
 * Reports a failed configuration load and keeps the path and the bare reason apart. Message joins
 * them, so path a.json with reason X reads "Could not load print target configuration 'a.json':
 * X".
 */
using System;

namespace Ixvero.RevitPrinter.App;

public sealed class PrintTargetConfigurationException : Exception
{
    public PrintTargetConfigurationException(
        string configurationPath,
        string reason,
        Exception innerException)
        : base(
            $"Could not load print target configuration '{configurationPath}': {reason}",
            innerException)
    {
        ConfigurationPath = configurationPath;
        Reason = reason;
    }

    public string ConfigurationPath { get; }

    public string Reason { get; }
}
