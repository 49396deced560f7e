/*
 * Declares the asynchronous licensing operations: reading and validating the license, checking or
 * renewing the subscription, and sending heartbeats, with an event that signals changes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Licensing.Models;

namespace AutoMouseMove.Services.Licensing;

internal interface ILicensePort
{
    Task<LicenseInfo> ReadLicenseAsync();
    Task<bool> IsLicenseValidAsync();
    SubscriptionStatus CurrentStatus { get; }
    bool IsLoggedIn { get; }
    Task<SubscriptionStatus> CheckSubscriptionAsync();
    Task<LicenseRenewalResult> RenewLicenseAsync();
    /// <summary>
    /// Only this call takes a cancellation token.
    /// </summary>
    Task<bool> SendHeartbeatAsync(CancellationToken ct);
    event EventHandler Changed;
}
