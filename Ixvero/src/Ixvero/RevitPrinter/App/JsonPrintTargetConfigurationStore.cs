/*
 * Reads a print target configuration from a JSON file, validates it, and wraps every load or
 * validation failure in one exception type that names the file. Load deserializes the file with
 * System.Text.Json and then passes the result to PrintTargetConfigurationValidator. If the file or
 * its folder is missing, Load returns an empty configuration instead of throwing.
 */
using System;
using System.IO;
using System.Text.Json;
using Ixvero.RevitPrinter.Contracts;

namespace Ixvero.RevitPrinter.App;

public sealed class JsonPrintTargetConfigurationStore : IPrintTargetConfigurationStore
{
    private readonly string _filePath;

    public JsonPrintTargetConfigurationStore(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentException("Configuration path cannot be blank.", nameof(filePath));
        }

        _filePath = filePath;
    }

    public PrintTargetConfiguration Load()
    {
        PrintTargetConfiguration configuration;

        try
        {
            using var stream = File.OpenRead(_filePath);
            // A JSON literal null deserializes to null; raising ArgumentException here sends it to
            // the ArgumentException handler below, which wraps it with the path.
            configuration = JsonSerializer.Deserialize<PrintTargetConfiguration>(stream)
                ?? throw new ArgumentException("Configuration root cannot be null.");
        }
        catch (FileNotFoundException)
        {
            // A missing file means no targets are configured, so the empty result skips
            // validation. These two catches must come before the IOException catch, because both
            // types derive from IOException.
            return CreateEmptyConfiguration();
        }
        catch (DirectoryNotFoundException)
        {
            return CreateEmptyConfiguration();
        }
        catch (JsonException exception)
        {
            throw CreateException(exception);
        }
        catch (IOException exception)
        {
            throw CreateException(exception);
        }
        catch (UnauthorizedAccessException exception)
        {
            throw CreateException(exception);
        }
        catch (System.Security.SecurityException exception)
        {
            throw CreateException(exception);
        }
        catch (ArgumentException exception)
        {
            throw CreateException(exception);
        }

        try
        {
            // Validation has its own try block, so a rule broken by the file's content is reported
            // the same way as a read error.
            PrintTargetConfigurationValidator.Validate(configuration);
            return configuration;
        }
        catch (ArgumentException exception)
        {
            throw CreateException(exception);
        }
    }

    private PrintTargetConfigurationException CreateException(Exception exception)
    {
        // The inner message becomes Reason, and the original exception is kept as the inner
        // exception.
        return new PrintTargetConfigurationException(_filePath, exception.Message, exception);
    }

    private static PrintTargetConfiguration CreateEmptyConfiguration()
    {
        return new PrintTargetConfiguration
        {
            PdfTargets = new System.Collections.Generic.List<PdfPrintTargetConfiguration>()
        };
    }
}
