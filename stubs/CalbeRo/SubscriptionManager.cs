// Stand-in for the maker's licence and sign-in service (Licensing.Services), which no registry
// serves. It stands for the licence server's side and always refuses: no licence is stored or
// read, validity is false, sign-in is rejected, renewal and device release fail.
using Licensing.Models;

namespace Licensing.Services
{
    public class LicenseService
    {
        public Task<LicenseInfo?> GetCurrentLicenseReadOnlyAsync() => Task.FromResult<LicenseInfo?>(null);

        public Task<bool> IsLicenseCurrentlyValidAsync() => Task.FromResult(false);

        public void InvalidateCache()
        {
        }
    }

    public class SubscriptionManager
    {
        public LicenseService LicenseService { get; } = new();
    }
}

namespace Licensing.Services.V2
{
    public class SubscriptionManagerV2
    {
        public SubscriptionManager V1 { get; } = new();
        public bool IsLoggedIn => false;
        public string? UserEmail => null;
        public string? Username => null;
        public SubscriptionStatus? CurrentStatus => null;
        public LicenseRenewalResult? LastRenewalResult { get; private set; }

        /// <summary>Every sign-in is answered as wrong credentials.</summary>
        public Task<SubscriptionStatus> LoginAsync(string email, string password) =>
            Task.FromResult(new SubscriptionStatus { Status = "unauthorized", ErrorMessage = "Invalid email or password." });

        public Task LogoutAsync() => Task.CompletedTask;

        public Task<bool> SendHeartbeatAsync(CancellationToken ct) => Task.FromResult(false);

        public Task<SubscriptionStatus> CheckSubscriptionAsync() =>
            Task.FromResult(new SubscriptionStatus { Status = "none", ErrorMessage = "Not signed in." });

        public Task<LicenseRenewalResult> RenewLicenseAsync()
        {
            LastRenewalResult = new LicenseRenewalResult { Outcome = LicenseRenewalOutcome.Failed };
            return Task.FromResult(LastRenewalResult);
        }

        public Task<DeviceReleaseResult> ReleaseDeviceAsync() =>
            Task.FromResult(new DeviceReleaseResult { ErrorMessage = "Not signed in." });
    }
}
