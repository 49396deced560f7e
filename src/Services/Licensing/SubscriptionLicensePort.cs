using System;
using System.Threading;
using System.Threading.Tasks;
using Licensing.Models;
using Licensing.Services.V2;

namespace AutoMouseMove.Services.Licensing;

/// <summary>
/// The licence port over the subscription manager: the licence itself through its V1 licence
/// service, the sign-in and subscription through the manager. Changed is raised when a call
/// through the port changed the sign-in or the subscription.
/// </summary>
internal sealed class SubscriptionLicensePort : ILicensePort
{
    private readonly SubscriptionManagerV2 _manager;

    public SubscriptionLicensePort(SubscriptionManagerV2 manager)
    {
        _manager = manager;
    }

    public event EventHandler? Changed;

    // A manager that has no status yet answers as an empty, offline one.
    public SubscriptionStatus CurrentStatus => _manager.CurrentStatus ?? new SubscriptionStatus();

    public bool IsLoggedIn => _manager.IsLoggedIn;

    // No stored licence reads as null, which every caller checks for.
    public async Task<LicenseInfo> ReadLicenseAsync() => (await _manager.V1.LicenseService.GetCurrentLicenseReadOnlyAsync())!;

    public Task<bool> IsLicenseValidAsync() => _manager.V1.LicenseService.IsLicenseCurrentlyValidAsync();

    public Task<SubscriptionStatus> CheckSubscriptionAsync() => TrackAsync(_manager.CheckSubscriptionAsync);

    public Task<LicenseRenewalResult> RenewLicenseAsync() => TrackAsync(_manager.RenewLicenseAsync);

    public Task<bool> SendHeartbeatAsync(CancellationToken ct) => TrackAsync(() => _manager.SendHeartbeatAsync(ct));

    private async Task<T> TrackAsync<T>(Func<Task<T>> call)
    {
        var before = State();
        try
        {
            return await call();
        }
        finally
        {
            if (State() != before)
                Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    private (bool, bool?, string?, string?, DateTime?) State()
    {
        var status = _manager.CurrentStatus;
        return (_manager.IsLoggedIn, status?.IsActive, status?.Status, status?.ProductType, status?.CurrentPeriodEnd);
    }
}
