namespace AutoMouseMove.Services;

/// <summary>
/// Where the maker's servers are reached. Unset, addresses and titles stay as written; with
/// ConfigService.Server set, they go to that host and the main and License windows name it.
/// </summary>
internal static class CalbeRoServer
{
    public static string MarkTitle(string title) =>
        ConfigService.Server is { } server ? $"{title} [{server.Authority}]" : title;

    /// <summary>The same path and query on the configured host.</summary>
    public static string Resolve(string url)
    {
        if (ConfigService.Server is not { } server)
            return url;
        return new UriBuilder(url) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri.ToString();
    }
}
