using System.Net;
using System.Net.Sockets;
using System.Text;
using AutoMouseMove.Services;
using AutoMouseMove.Services.Updates;
using AutoMouseMove.Views;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;

namespace AutoMouseMove.Tests;

public class UpdateTests
{
    private static UpdateInfo Newer(string version) =>
        new()
        {
            LatestVersion = version, CurrentVersion = "1.0.0", BlogPageUrl = "https://vendor.example/AutoMouseMove/download",
            Changelog = new UpdateChangelog { Version = version, Text = "Notes" },
        };

    [AvaloniaFact]
    public async Task A_newer_version_shows_the_banner_and_opens_the_dialog_once()
    {
        var rig = new Rig { CheckForUpdate = () => Task.FromResult(Newer("9.1.0")) };
        var window = rig.Create();

        await window.CheckForUpdateAsync();
        Assert.True(Rig.Find<Border>(window, "UpdateBanner").IsVisible);
        Assert.Equal("Update available — v9.1.0", Rig.Find<TextBlock>(window, "LblUpdateTitle").Text);
        var dialog = Assert.IsType<UpdateAvailableDialog>(window.OpenUpdateDialog);
        Assert.Equal("9.1.0", rig.Prefs.LastNotifiedUpdateVersion);

        dialog.Close();
        await window.CheckForUpdateAsync();
        Assert.Null(window.OpenUpdateDialog);
        // Details reopens it.
        window.ShowUpdateDetails();
        Assert.NotNull(window.OpenUpdateDialog);
        Assert.Equal(MainWindow.UpdateCheckInterval, window.UpdateTimerInterval);

        // "Open download page" where no browser can be started closes the dialog and nothing more.
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", "");
        try
        {
            Rig.Find<Button>(window.OpenUpdateDialog!, "DownloadButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
        Assert.Null(window.OpenUpdateDialog);
    }

    [AvaloniaFact]
    public async Task An_older_version_than_the_one_recorded_is_not_announced_again()
    {
        var rig = new Rig { CheckForUpdate = () => Task.FromResult(Newer("9.0.9")) };
        new AppPreferences { LastNotifiedUpdateVersion = "9.1.0" }.Save(rig.PrefsPath);
        var window = rig.Create();

        await window.CheckForUpdateAsync();
        Assert.Null(window.OpenUpdateDialog);
        Assert.Equal("9.1.0", rig.Prefs.LastNotifiedUpdateVersion);
    }

    [AvaloniaFact]
    public async Task A_failing_check_retries_in_fifteen_minutes()
    {
        var rig = new Rig { CheckForUpdate = () => throw new HttpRequestException("offline") };
        var window = rig.Create();

        await window.CheckForUpdateAsync();
        Assert.Equal(MainWindow.UpdateRetryInterval, window.UpdateTimerInterval);
        Assert.False(Rig.Find<Border>(window, "UpdateBanner").IsVisible);
    }

    [Fact]
    public void Changelog_title_and_version_equality()
    {
        Assert.True(UpdateAvailableDialog.SameVersion("1.7.10", "1.7.10.0"));
        Assert.True(UpdateAvailableDialog.SameVersion(" v1.8-Beta", "V1.8-beta"));
        Assert.False(UpdateAvailableDialog.SameVersion("1.7.9", "1.7.10"));

        var info = Newer("1.7.10");
        Assert.Equal("What's new in v1.7.10", UpdateAvailableDialog.ChangelogTitleFor(info));
        info.Changelog!.Version = "1.7.9";
        Assert.Equal("Release notes of v1.7.9 (notes for v1.7.10 not published yet)", UpdateAvailableDialog.ChangelogTitleFor(info));
        info.Changelog.Text = " ";
        Assert.Equal("What's new in v1.7.10", UpdateAvailableDialog.ChangelogTitleFor(info));
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Answers one update check with the given version and returns the query it got.</summary>
    private static async Task<(UpdateInfo Info, string? Query, Exception? Error)> CheckAgainst(string latestVersion)
    {
        var port = FreePort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var served = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            var body = Encoding.UTF8.GetBytes(
                $$$"""{"latestVersion":"{{{latestVersion}}}","blogPageUrl":"https://example.test/dl","changelog":{"version":"{{{latestVersion}}}","text":"Faster"}}""");
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
            return context.Request.Url!.Query;
        });
        Exception? error = null;
        var info = await new UpdateChecker("AutoMouseMove", $"http://127.0.0.1:{port}/api/updatecheck").CheckAsync(e => error = e);
        return (info, await served, error);
    }

    [Fact]
    public async Task Update_checker_announces_only_a_newer_version_and_reports_failures()
    {
        var current = UpdateChecker.CurrentVersion.ToString(3);
        var (newer, query, error) = await CheckAgainst("99.0.0");
        Assert.Null(error);
        Assert.Equal($"?product=AutoMouseMove&version={current}", query);
        Assert.Equal(("99.0.0", current, "https://example.test/dl", "Faster"),
            (newer.LatestVersion, newer.CurrentVersion, newer.BlogPageUrl, newer.Changelog?.Text));

        var (same, _, _) = await CheckAgainst(current);
        Assert.Equal("", same.LatestVersion);

        Exception? failure = null;
        var unreachable = await new UpdateChecker("AutoMouseMove", $"http://127.0.0.1:{FreePort()}/api/updatecheck").CheckAsync(e => failure = e);
        Assert.NotNull(failure);
        Assert.Equal("", unreachable.LatestVersion);
    }
}

public class PreferencesTests
{
    [Fact]
    public void App_preferences_round_trip_and_a_corrupt_file_gives_defaults()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("amm-").FullName, "sub", "settings.json");
        var lockout = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        new AppPreferences { IsActive = false, EachMinutesMoving = 2, FailedLoginAttempts = 3, LockoutUntilUtc = lockout, SubscribePromptLastShownOn = "2030-01-02" }.Save(path);
        var loaded = AppPreferences.Load(path);
        Assert.Equal((false, 2, 3, lockout, "2030-01-02"),
            (loaded.IsActive, loaded.EachMinutesMoving, loaded.FailedLoginAttempts, loaded.LockoutUntilUtc, loaded.SubscribePromptLastShownOn));

        File.WriteAllText(path, "{ not json");
        var defaults = AppPreferences.Load(path);
        Assert.Equal((true, 3), (defaults.IsActive, defaults.EachMinutesMoving));
    }

    [Fact]
    public async Task Preference_service_round_trip()
    {
        var saved = new PreferenceService();
        saved.Set("minutes", 4);
        await saved.SaveAsync();

        var loaded = new PreferenceService();
        Assert.Equal(0, loaded.Get<int>("minutes"));
        await loaded.LoadAsync();
        Assert.Equal(4, loaded.Get<int>("minutes"));
        Assert.Equal("none", loaded.Get("missing", "none"));

        // Before the user's config folder exists, the file still goes there, not to the working folder.
        var config = Path.Combine(Path.GetTempPath(), "amm-config-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        try
        {
            await new PreferenceService().SaveAsync();
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }
        Assert.True(File.Exists(Path.Combine(config, "AutoMouseMove", "preferences.json")));
    }
}
