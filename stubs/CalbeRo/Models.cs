// Stand-in for the maker's licensing models (Licensing.Models), which no registry serves: only
// the members that the app reads or sets.
namespace Licensing.Models;

public enum LicenseType
{
    Trial,
    Subscription,
}

public class LicenseInfo
{
    public LicenseType LicenseType { get; set; }
    public DateTime? ExpirationDate { get; set; }
}

public class SubscriptionStatus
{
    public bool IsActive { get; set; }
    /// <summary>Server wording such as "active", "trialing", "none", "canceled" or "suspended".</summary>
    public string? Status { get; set; }
    public string? ProductType { get; set; }
    public DateTime? CurrentPeriodEnd { get; set; }
    /// <summary>True when the answer came from the server rather than a local cache.</summary>
    public bool IsOnlineResult { get; set; }
    public string? ErrorMessage { get; set; }
}

public enum LicenseRenewalOutcome
{
    Renewed,
    NoActiveSubscription,
    Failed,
}

public class LicenseRenewalResult
{
    public LicenseRenewalOutcome Outcome { get; set; }
    public bool Success => Outcome == LicenseRenewalOutcome.Renewed;
}

public class DeviceReleaseResult
{
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
}

public class LicenseConfiguration
{
    public string LicenseFileName { get; set; } = "license.dat";
}
