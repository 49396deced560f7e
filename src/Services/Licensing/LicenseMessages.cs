using Licensing.Models;

namespace AutoMouseMove.Services.Licensing;

/// <summary>The short messages shown after a licence renewal or a device release.</summary>
internal static class LicenseMessages
{
    /// <summary>Null when there is nothing to say: no renewal was tried, or it succeeded.</summary>
    public static string? Renewal(LicenseRenewalResult? result)
    {
        if (result is null || result.Success)
            return null;
        return result.Outcome == LicenseRenewalOutcome.NoActiveSubscription
            ? "No active subscription: the license could not be renewed."
            : "The license could not be renewed. Please try again later.";
    }

    /// <summary>A null result means the call itself failed.</summary>
    public static (string Message, bool Success) Release(DeviceReleaseResult? result)
    {
        if (result is null)
            return ("Connection failed. Please try again.", false);
        return result.Success
            ? ("This device was released. You are signed out.", true)
            : (result.ErrorMessage ?? "This device could not be released.", false);
    }
}
