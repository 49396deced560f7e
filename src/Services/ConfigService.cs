namespace AutoMouseMove.Services;

/// <summary>
/// Reads the one setting of this version: AUTOMOUSEMOVE_SERVER, a base address such as
/// http://127.0.0.1:5080 that points the maker's servers at another host.
/// </summary>
internal static class ConfigService
{
    public const string ServerVariable = "AUTOMOUSEMOVE_SERVER";

    /// <summary>Null while the setting is unset or not an absolute http(s) address.</summary>
    public static Uri? Server { get; private set; }

    public static void Load()
    {
        Server = Uri.TryCreate(Environment.GetEnvironmentVariable(ServerVariable), UriKind.Absolute, out var server)
                 && (server.Scheme == Uri.UriSchemeHttp || server.Scheme == Uri.UriSchemeHttps)
            ? server
            : null;
    }
}
