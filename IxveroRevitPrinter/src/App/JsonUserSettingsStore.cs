using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using Ixvero.RevitPrinter.Contracts;

namespace Ixvero.RevitPrinter.App;

/// <summary>
/// Persists <see cref="UserSettings"/> as JSON. Missing or corrupt file => defaults,
/// so Load() is safe in a startup path. Not thread-safe; single writer.
/// </summary>
public sealed class JsonUserSettingsStore : IUserSettingsStore
{
    private readonly string _filePath;

    private static readonly JsonSerializerOptions SerializerOptions = new()
    {
        WriteIndented = true,
        Encoder = JavaScriptEncoder.Create(UnicodeRanges.BasicLatin, UnicodeRanges.Cyrillic),
    };

    public JsonUserSettingsStore(string filePath)
    {
        _filePath = filePath;
    }

    /// <summary>
    /// Only JsonException is caught; I/O errors such as a locked file still propagate.
    /// </summary>
    public UserSettings Load()
    {
        if (!File.Exists(_filePath))
            return new UserSettings();

        try
        {
            using var stream = File.OpenRead(_filePath);
            // A literal "null" in the file deserializes to null and falls back to defaults.
            return JsonSerializer.Deserialize<UserSettings>(stream, SerializerOptions)
                   ?? new UserSettings();
        }
        catch (JsonException)
        {
            // Corrupt or mid-edit: start clean rather than block the caller.
            return new UserSettings();
        }
    }

    public void Save(UserSettings settings)
    {
        var directory = Path.GetDirectoryName(_filePath);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);

        // Writes the full content to a side file first, so a failed serialize never truncates the
        // existing settings.
        var tempPath = _filePath + ".tmp";
        using (var stream = File.Create(tempPath))
        {
            JsonSerializer.Serialize(stream, settings, SerializerOptions);
        }

        // Delete then Move is not atomic: a crash between them leaves only the .tmp file, and Load
        // then returns defaults.
        if (File.Exists(_filePath))
            File.Delete(_filePath);

        File.Move(tempPath, _filePath);
    }
}
