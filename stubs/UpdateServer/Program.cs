// Stand-in for the maker's update server, used for local runs and tests: answers update checks from a releases file on loopback.
using System.Net;
using System.Text;
using System.Text.Json;

if (args.Length < 1 || !int.TryParse(args[0], out var port) || port is < 1 or > 65535)
{
    Console.Error.WriteLine("usage: UpdateServer <port> [releasesFile]");
    return 2;
}

var releasesFile = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "releases.json"));
var prefix = $"http://127.0.0.1:{port}/";
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Update server listening on {prefix} (releases: {releasesFile})");
Console.Out.Flush();

while (true)
{
    var context = await listener.GetContextAsync();
    try
    {
        Handle(context);
    }
    catch (Exception ex)
    {
        Console.Error.WriteLine($"error: {ex.Message}");
        try { context.Response.Abort(); } catch { }
    }
}

void Handle(HttpListenerContext context)
{
    var request = context.Request;
    var path = request.Url?.AbsolutePath.TrimEnd('/') ?? "";

    if (request.HttpMethod != "GET" || !path.Equals("/api/updatecheck", StringComparison.OrdinalIgnoreCase))
    {
        Reply(context, 404, new { error = "not found" });
        return;
    }

    var product = request.QueryString["product"];
    var callerVersion = request.QueryString["version"];
    if (string.IsNullOrWhiteSpace(product))
    {
        Reply(context, 404, new { error = "no product given" });
        return;
    }

    List<Release> releases;
    try
    {
        releases = JsonSerializer.Deserialize<List<Release>>(File.ReadAllText(releasesFile), json) ?? [];
    }
    catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
    {
        Console.Error.WriteLine($"cannot read {releasesFile}: {ex.Message}");
        Reply(context, 500, new { error = "releases file unreadable" });
        return;
    }

    Release? newest = null;
    Version? newestVersion = null;
    foreach (var release in releases)
    {
        if (release is null || !string.Equals(release.Product, product, StringComparison.OrdinalIgnoreCase))
            continue;
        if (!Version.TryParse(release.Version, out var version))
            continue;
        if (newestVersion is null || version > newestVersion)
        {
            newest = release;
            newestVersion = version;
        }
    }

    Console.WriteLine($"{request.HttpMethod} {request.Url?.PathAndQuery} -> {(newest is null ? "none" : newest.Version)} (caller has {callerVersion ?? "?"})");
    if (newest is null)
    {
        Reply(context, 404, new { error = $"no release for {product}" });
        return;
    }

    Reply(context, 200, new UpdateAnswer(
        newest.Version!,
        newest.DownloadPage ?? "",
        new Changelog(newest.Version!, newest.Notes ?? "")));
}

void Reply(HttpListenerContext context, int status, object body)
{
    var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body, body.GetType(), json));
    var response = context.Response;
    response.StatusCode = status;
    response.ContentType = "application/json; charset=utf-8";
    response.ContentLength64 = bytes.Length;
    response.OutputStream.Write(bytes);
    response.Close();
}

record Release(string? Product, string? Version, string? DownloadPage, string? Notes);
record Changelog(string Version, string Text);
record UpdateAnswer(string LatestVersion, string BlogPageUrl, Changelog Changelog);
