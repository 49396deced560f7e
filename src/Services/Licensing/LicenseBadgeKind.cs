/*
 * Enumerates the distinct license states, including the trial and subscription variants.
 */
namespace AutoMouseMove.Services.Licensing;

internal enum LicenseBadgeKind
{
    Missing,
    Trial,
    TrialEnded,
    AppSubscription,
    Pro,
    Expired,
}
