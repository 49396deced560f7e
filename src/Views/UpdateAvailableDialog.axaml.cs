using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AutoMouseMove.Services.Updates;

namespace AutoMouseMove.Views;

/// <summary>
/// Modal prompt shown when a newer release is available. The dialog
/// closes with <c>true</c> when the user asks for the download page and
/// with <c>false</c> when the user chooses "Later".
/// </summary>
public partial class UpdateAvailableDialog : Window
{
    public UpdateAvailableDialog()
    {
        InitializeComponent();
    }

    public UpdateAvailableDialog(UpdateInfo info) : this()
    {
        ArgumentNullException.ThrowIfNull(info);
        var versionLine = this.FindControl<TextBlock>("VersionLine");
        var changelogTitle = this.FindControl<TextBlock>("ChangelogTitle");
        var changelogText = this.FindControl<TextBlock>("ChangelogText");
        // A named element missing from the XAML is skipped instead of throwing.
        if (versionLine is not null)
        {
            versionLine.Text = $"Version {info.LatestVersion} is available — you have {info.CurrentVersion}.";
        }
        if (changelogTitle is not null)
            changelogTitle.Text = ChangelogTitleFor(info);
        if (changelogText is not null)
        {
            // Missing or whitespace-only notes show a placeholder, and ChangelogTitleFor then
            // keeps the default title.
            changelogText.Text = string.IsNullOrWhiteSpace(info.Changelog?.Text)
                ? "(No changelog provided.)"
                : info.Changelog!.Text;
        }
    }

    public bool OpenDownloadPageRequested { get; private set; }

    internal static string ChangelogTitleFor(UpdateInfo info)
    {
        var notesVersion = info.Changelog?.Version?.Trim();
        if (!string.IsNullOrEmpty(notesVersion)
            && !string.IsNullOrWhiteSpace(info.Changelog?.Text)
            && !SameVersion(notesVersion, info.LatestVersion))
        {
            // Reached only when the notes name a version, have text, and that version differs from
            // LatestVersion; for example, notes for "1.7.9" while "1.7.10" is the latest.
            return $"Release notes of v{notesVersion} (notes for v{info.LatestVersion} not published yet)";
        }
        return $"What's new in v{info.LatestVersion}";
    }

    internal static bool SameVersion(string? a, string? b)
    {
        // Compare '1.7.10' == '1.7.10.0'; fall back to a case-insensitive text comparison.
        if (Version.TryParse(a?.Trim(), out var va)
            && Version.TryParse(b?.Trim(), out var vb))
        {
            return Normalize(va) == Normalize(vb);
        }
        // Text such as "v1.8-beta" fails TryParse and is compared trimmed and case-insensitively.
        return string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    // Treat an unset Revision (-1 = 'not specified') as 0, so '1.7.10'
    // and '1.7.10.0' compare equal rather than 'not specified' vs '0'.
    private static Version Normalize(Version v) =>
        new(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));

    private void OnDownloadClick(object? sender, RoutedEventArgs e)
    {
        // Set before Close so callers see true once the dialog has closed.
        OpenDownloadPageRequested = true;
        Close(true); // true = "Download"
    }

    private void OnLaterClick(object? sender, RoutedEventArgs e)
    {
        Close(false);
    }
}
