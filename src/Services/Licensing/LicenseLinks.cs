/*
 * Holds constant strings for the purchase and account links, plus the offer and device-limit
 * texts.
 */
namespace AutoMouseMove.Services.Licensing;

internal static class LicenseLinks
{
    public const string PurchaseUrl = "https://calbero.example/AutoMouseMoveAbo";
    /// <summary>
    /// Points to the same address as the purchase link.
    /// </summary>
    public const string AccountUrl = "https://calbero.example/AutoMouseMoveAbo";

    public const string OfferText = "3 € / month or 25 € / year — or the CalbeRo PRO subscription for all apps";
    public const string DevicesNote = "One license covers up to 3 devices.";
}
