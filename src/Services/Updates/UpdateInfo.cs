namespace AutoMouseMove.Services.Updates;

/// <summary>
/// The answer of an update check. LatestVersion is blank unless the server offers a version newer
/// than the running one.
/// </summary>
public sealed class UpdateInfo
{
    public string LatestVersion { get; set; } = "";
    public string CurrentVersion { get; set; } = "";
    /// <summary>The release's download page.</summary>
    public string? BlogPageUrl { get; set; }
    public UpdateChangelog? Changelog { get; set; }
}

/// <summary>Release notes, and the version they were written for.</summary>
public sealed class UpdateChangelog
{
    public string? Version { get; set; }
    public string? Text { get; set; }
}
