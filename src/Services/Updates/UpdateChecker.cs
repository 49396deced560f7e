using System.Net.Http.Json;
using System.Text.Json;

namespace AutoMouseMove.Services.Updates;

/// <summary>
/// Asks the update server for the newest release of a product, passing the running version.
/// </summary>
internal sealed class UpdateChecker
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(15) };
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly string _productId;
    private readonly string _url;

    public UpdateChecker(string productId, string url)
    {
        _productId = productId;
        _url = url;
    }

    /// <summary>The running assembly's version.</summary>
    public static Version CurrentVersion { get; } = typeof(UpdateChecker).Assembly.GetName().Version ?? new Version(1, 0, 0, 0);

    /// <summary>
    /// A failure (no connection, an error status, an unreadable answer) is passed to onError and
    /// returns no update, so it is not mistaken for "up to date" by a caller that listens.
    /// </summary>
    public async Task<UpdateInfo> CheckAsync(Action<Exception> onError)
    {
        var current = CurrentVersion.ToString(3);
        var info = new UpdateInfo { CurrentVersion = current };
        try
        {
            var url = $"{CalbeRoServer.Resolve(_url)}?product={Uri.EscapeDataString(_productId)}&version={Uri.EscapeDataString(current)}";
            var answer = await Http.GetFromJsonAsync<UpdateInfo>(url, JsonOptions);
            // Only a newer version is announced; the same or an older one leaves LatestVersion blank.
            if (answer is not null && Version.TryParse(answer.LatestVersion?.Trim(), out var latest) && latest > CurrentVersion)
            {
                info.LatestVersion = answer.LatestVersion.Trim();
                info.BlogPageUrl = answer.BlogPageUrl;
                info.Changelog = answer.Changelog;
            }
        }
        catch (Exception ex)
        {
            onError(ex);
        }
        return info;
    }
}
