using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace AutoMouseMove.Services;

/// <summary>
/// Service for storing and retrieving user preferences
/// </summary>
public class PreferenceService
{
    private readonly string _preferencesPath;
    private readonly ILogger<PreferenceService> _logger;
    /// <summary>
    /// Starts empty, so Get returns defaults until LoadAsync finds a file.
    /// </summary>
    private Dictionary<string, JsonElement> _preferences = new();

    /// <summary>
    /// Initializes a new instance of the PreferenceService
    /// </summary>
    /// <param name="logger">Optional logger</param>
    public PreferenceService(ILogger<PreferenceService>? logger = null)
    {
        // May be null, so every use goes through ?.
        _logger = logger!;
        
        var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);

        _preferencesPath = Path.Combine(appDataPath, "AutoMouseMove", "preferences.json");

        // Ensure directory exists
        var directory = Path.GetDirectoryName(_preferencesPath);
        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        {
            // Created here so SaveAsync can write without checking. A failure here throws from the
            // constructor.
            Directory.CreateDirectory(directory);
        }
    }

    /// <summary>
    /// Load preferences from storage
    /// </summary>
    public async Task LoadAsync()
    {
        try
        {
            if (File.Exists(_preferencesPath))
            {
                var json = await File.ReadAllTextAsync(_preferencesPath);
                // A file holding just "null" gives an empty dictionary. On any exception, the
                // previous preferences are kept.
                _preferences = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json) ?? new();
                _logger?.LogInformation("Preferences loaded from {Path}", _preferencesPath);
            }
            else
            {
                _logger?.LogInformation("No preferences file found, using defaults");
            }
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error loading preferences from {Path}", _preferencesPath);
        }
    }

    /// <summary>
    /// Save preferences to storage
    /// </summary>
    public async Task SaveAsync()
    {
        try
        {
            var json = JsonSerializer.Serialize(_preferences, new JsonSerializerOptions { WriteIndented = true });
            // Replaces the whole file with the current dictionary.
            await File.WriteAllTextAsync(_preferencesPath, json);
            _logger?.LogInformation("Preferences saved to {Path}", _preferencesPath);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error saving preferences to {Path}", _preferencesPath);
        }
    }

    /// <summary>
    /// Get a preference value
    /// </summary>
    /// <typeparam name="T">Type of the preference value</typeparam>
    /// <param name="key">Preference key</param>
    /// <param name="defaultValue">Default value if preference not found</param>
    /// <returns>Preference value or default value</returns>
    public T? Get<T>(string key, T? defaultValue = default)
    {
        try
        {
            if (_preferences.TryGetValue(key, out var jsonElement))
            {
                // A stored JSON null also yields the default value.
                return JsonSerializer.Deserialize<T>(jsonElement) ?? defaultValue;
            }
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Error deserializing preference {Key}", key);
        }

        return defaultValue;
    }

    /// <summary>
    /// Set a preference value
    /// </summary>
    /// <typeparam name="T">Type of the preference value</typeparam>
    /// <param name="key">Preference key</param>
    /// <param name="value">Preference value</param>
    public void Set<T>(string key, T value)
    {
        try
        {
            var jsonString = JsonSerializer.Serialize(value);
            // Clone detaches the element from its JsonDocument, so the stored value stays readable
            // however long the dictionary keeps it.
            _preferences[key] = JsonDocument.Parse(jsonString).RootElement.Clone();
        }
        catch (Exception ex)
        {
            // If serialization fails, the key keeps its previous value.
            _logger?.LogError(ex, "Error setting preference {Key}", key);
        }
    }
}
