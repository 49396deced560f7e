// Stand-in for the maker's telemetry library (CalbeRo.Telemetry), which no registry serves. It
// appends each event as one JSON line to telemetry.jsonl in the app-data folder and sends nothing.
using System.Text.Json;

namespace CalbeRo.Telemetry;

public interface ITelemetryClient
{
    void Track(string category, string action, object? data = null);
}

public static class CalbeRoTelemetry
{
    /// <summary>The client that Initialize set up; it drops every event until then.</summary>
    public static ITelemetryClient Client { get; private set; } = new FileTelemetryClient(null, "", "");

    public static void Initialize(string productId, string productVersion, string appDataFolder)
    {
        Client = new FileTelemetryClient(Path.Combine(appDataFolder, "telemetry.jsonl"), productId, productVersion);
    }

    private sealed class FileTelemetryClient(string? path, string product, string version) : ITelemetryClient
    {
        private readonly object _gate = new();

        public void Track(string category, string action, object? data = null)
        {
            if (path is null)
                return;
            var line = JsonSerializer.Serialize(new { time = DateTime.UtcNow, product, version, category, action, data });
            // Telemetry never fails the caller: an event that can't be written is dropped.
            try
            {
                lock (_gate)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                    File.AppendAllText(path, line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
