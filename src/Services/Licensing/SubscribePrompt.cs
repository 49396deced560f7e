using System;
using System.Globalization;
using Licensing.Models;

namespace AutoMouseMove.Services.Licensing;

/// <summary>The subscribe reminder shown during the last days of a trial, once per local day.</summary>
internal static class SubscribePrompt
{
    /// <summary>The amber threshold of the License window.</summary>
    internal const int ReminderDays = 7;

    /// <summary>The local calendar day, as stored in AppPreferences.SubscribePromptLastShownOn.</summary>
    public static string LocalDay(DateTimeOffset now) => now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    public static bool ShouldShow(LicenseInfo? info, SubscriptionStatus? status, string? lastProductType, string? lastShownOn, DateTimeOffset now)
    {
        if (LicenseBadge.TrialDaysLeft(info, now.UtcDateTime) is not (> 0 and <= ReminderDays))
            return false;
        // A subscriber, active now or remembered, is not reminded.
        if (status is { IsActive: true } || lastProductType is not null)
            return false;
        return lastShownOn != LocalDay(now);
    }
}
