// Stand-in for the maker's licensing library (CalbeRo.Licensing), which no registry serves.
// It gives the local app-data folder and never contacts a licence server.
namespace CalbeRo.Licensing;

public static class CalbeRoLicense
{
    /// <summary>Base address of the licence API that the app's request factory posts to.</summary>
    public const string ApiBase = "https://vendor.example/api/license";

    /// <summary>The per-user local app-data folder of the product.</summary>
    public static string LocalAppData { get; private set; } = "";

    public static void Initialize(string productId, Version currentVersion, string appDataFolderName,
        Func<string, string?, string?, HttpRequestMessage> makeRequest)
    {
        LocalAppData = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            appDataFolderName);
        // The product, version and request factory would reach the licence server; this stand-in
        // has none to reach.
    }
}
