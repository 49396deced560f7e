using System.Text.Json;

namespace AutoMouseMove.Services;

/// <summary>
/// The settings file that the main window and the License window read and write. Each caller
/// loads it, changes what it owns and saves it again, so other stored values survive.
/// </summary>
internal sealed class AppPreferences
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    /// <summary>Resolved on every call, so it follows the user's app-data folder.</summary>
    public static string DefaultPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
        "AutoMouseMove", "settings.json");

    public bool IsActive { get; set; } = true;
    public int EachMinutesMoving { get; set; } = 3;
    public string? LastNotifiedUpdateVersion { get; set; }
    public string? LastSubscriptionProductType { get; set; }
    /// <summary>The local day (yyyy-MM-dd) on which the subscribe reminder was last shown.</summary>
    public string? SubscribePromptLastShownOn { get; set; }
    public int FailedLoginAttempts { get; set; }
    public DateTime? LockoutUntilUtc { get; set; }

    /// <summary>A missing or unreadable file gives the defaults.</summary>
    public static AppPreferences Load(string path)
    {
        try
        {
            if (File.Exists(path))
                return JsonSerializer.Deserialize<AppPreferences>(File.ReadAllText(path), JsonOptions) ?? new();
        }
        catch (Exception)
        {
        }
        return new();
    }

    public void Save(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, JsonSerializer.Serialize(this, JsonOptions));
    }
}
