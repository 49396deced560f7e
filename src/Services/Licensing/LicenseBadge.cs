using System;
using System.Globalization;
using Licensing.Models;

namespace AutoMouseMove.Services.Licensing;

/// <summary>
/// What the main window's License card says: the kind of licence and its one-line text.
/// </summary>
internal static class LicenseBadge
{
    /// <summary>The product named at checkout for this app's own subscription.</summary>
    internal const string AppProductType = "app_auto_mouse_move";

    public static bool IsTrial(LicenseInfo info) => info.LicenseType == LicenseType.Trial;

    /// <summary>
    /// Whole days left, rounded up and never below 0, as the License window counts them; a trial
    /// with no expiry date has 0. Null when the licence is not a trial.
    /// </summary>
    public static int? TrialDaysLeft(LicenseInfo? info, DateTime nowUtc)
    {
        if (info is null || !IsTrial(info))
            return null;
        return info.ExpirationDate is { } expires
            ? Math.Max(0, (int)Math.Ceiling((expires - nowUtc).TotalDays))
            : 0;
    }

    public static LicenseBadgeKind Describe(LicenseInfo? license, SubscriptionStatus? status, string? productType, bool valid, DateTime nowUtc)
    {
        if (license is null)
            return LicenseBadgeKind.Missing;
        if (IsTrial(license))
            return TrialDaysLeft(license, nowUtc) > 0 ? LicenseBadgeKind.Trial : LicenseBadgeKind.TrialEnded;
        if (!valid)
            return LicenseBadgeKind.Expired;
        // An active subscription names its product; otherwise the remembered one counts. Any
        // product but the app's own is the all-apps PRO subscription.
        var product = status is { IsActive: true, ProductType: { } active } ? active : productType;
        return product is not null && product != AppProductType ? LicenseBadgeKind.Pro : LicenseBadgeKind.AppSubscription;
    }

    public static string Text(LicenseBadgeKind kind, LicenseInfo? license, SubscriptionStatus? status, DateTime nowUtc)
    {
        // The period end of an active subscription, else the licence's own expiry.
        var end = status is { IsActive: true, CurrentPeriodEnd: { } periodEnd } ? periodEnd : license?.ExpirationDate;
        var until = end is { } date ? string.Create(CultureInfo.InvariantCulture, $" (until {date:yyyy-MM-dd})") : "";
        return kind switch
        {
            LicenseBadgeKind.Trial => $"Trial: {TrialDaysLeft(license, nowUtc)} days remaining",
            LicenseBadgeKind.TrialEnded => "Trial Expired",
            LicenseBadgeKind.AppSubscription => "Subscription: Active" + until,
            LicenseBadgeKind.Pro => "CalbeRo PRO subscription: Active" + until,
            LicenseBadgeKind.Expired => "License Expired",
            _ => "No license found",
        };
    }
}
