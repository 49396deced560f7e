using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(AutoMouseMove.Tests.TestApp))]
// Some tests change environment variables (HOME folders, PATH) or the app lifetime for a moment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoMouseMove.Tests;

/// <summary>The real App on the headless platform, with a home folder of its own.</summary>
public static class TestApp
{
    [ModuleInitializer]
    internal static void UseTemporaryHome()
    {
        // Preferences, telemetry and the autostart entry all live under the home folder.
        var home = Directory.CreateTempSubdirectory("amm-home-").FullName;
        // A user's home has these; app-data folders resolve to "" without them.
        Directory.CreateDirectory(Path.Combine(home, ".config"));
        Directory.CreateDirectory(Path.Combine(home, ".local", "share"));
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        Environment.SetEnvironmentVariable("AUTOMOUSEMOVE_SERVER", null);
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}
