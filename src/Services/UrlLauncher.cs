using System.Diagnostics;

namespace AutoMouseMove.Services;

/// <summary>Opens a URL in the default browser. Failures throw; callers catch.</summary>
internal static class UrlLauncher
{
    public static void Open(string url)
    {
        // The URL travels as one argument, never through a shell command line.
        var start = OperatingSystem.IsWindows()
            ? new ProcessStartInfo(url) { UseShellExecute = true }
            : new ProcessStartInfo(OperatingSystem.IsMacOS() ? "open" : "xdg-open") { ArgumentList = { url } };
        Process.Start(start)?.Dispose();
    }
}
