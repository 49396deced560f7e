/*
 * Backs the licence and account screen: it shows licence, trial and subscription state, signs the
 * user in and out, and releases the current device, all through an optional SubscriptionManagerV2
 * and its V1 licence service. LoadLicenseInfoAsync first refreshes the account section through
 * UpdateSubscriptionUI. It then sends a heartbeat and asks the licence service for the current
 * licence and a server-checked validity verdict before it sets the badge texts. A successful
 * sign-in, a logout and a successful device release all end in UpdateSubscriptionUI followed by
 * LoadLicenseInfoAsync (the release does so through LogoutAsync), so both must stay able to run
 * repeatedly. Failed sign-ins are counted in AppPreferences on disk, reloaded on each use, to
 * drive an exponential lockout.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using AutoMouseMove.Services;
using CalbeRo.Telemetry;
using Licensing.Models;
using Licensing.Services;
using Licensing.Services.V2;
using AutoMouseMove.Services.Licensing;

namespace AutoMouseMove.ViewModels;

public partial class LicenseViewModel : ObservableObject
{
    /// <summary>
    /// Roaming application-data folder plus the app folder name. DoNotVerify returns the path even
    /// when the folder does not exist yet, so callers check Directory.Exists or File.Exists
    /// themselves. It holds both the credentials file and the licence file.
    /// </summary>
    private readonly string _appDataDir = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
        "AutoMouseMove");

    /// <summary>
    /// Null only through the designer constructor; the loading, sign-in and UI-refresh methods
    /// return early when it is null.
    /// </summary>
    private readonly SubscriptionManagerV2? _subscriptionManager;
    /// <summary>
    /// Supplies the licence file name; when null, logout skips deleting the licence file.
    /// </summary>
    private readonly LicenseConfiguration? _licenseConfig;
    /// <summary>
    /// Only its existence is checked, in UpdateSubscriptionUI, to tell a stale session from a
    /// signed-out one.
    /// </summary>
    internal const string CredentialsFileName = ".subscription.dat";
    /// <summary>
    /// Lockout starts on the failed attempt that brings the persisted counter to this value;
    /// LoginAsync doubles the wait for each failure after that.
    /// </summary>
    private const int MaxAttemptsBeforeLockout = 5;
    private const int BaseLockoutMinutes = 5;

    /// <summary>Fired when the user taps Continue (enough badge to run).</summary>
    public event Action? ContinueRequested;

    /// <summary>Fired when the user taps Subscribe (opens the browser).</summary>
    public event Action? SubscribeOpened;

    /// <summary>Freemium gate copy — app-specific price line.</summary>
    public string OfferText => "AutoMouseMove: 3 € / month or 25 € / year — or the CalbeRo PRO subscription for all apps.";

    /// <summary>Freemium gate copy — device cap.</summary>
    public string DevicesNote => "One license covers up to 3 devices.";

    /// <summary>
    /// Each [ObservableProperty] field gets a generated public property (here Email) that raises
    /// change notifications, so code must assign the property, not the field, for bindings to
    /// update.
    /// </summary>
    [ObservableProperty]
    private string _email = "";

    [ObservableProperty]
    private string _password = "";

    [ObservableProperty]
    private string _licenseStatusText = "Checking...";

    [ObservableProperty]
    private string _licenseStatusColor = "#A6ADBA";

    [ObservableProperty]
    private string _expirationText = "";

    [ObservableProperty]
    private string _subscriptionStatusText = "";

    [ObservableProperty]
    private string _subscriptionStatusColor = "#A6ADBA";

    [ObservableProperty]
    private bool _isSubscriptionStatusVisible;

    [ObservableProperty]
    private string _loginMessage = "";

    [ObservableProperty]
    private string _loginMessageColor = "#FF9B7A";

    [ObservableProperty]
    private bool _isLoginMessageVisible;

    /// <summary>
    /// Mirrors the manager's IsLoggedIn as of the last UpdateSubscriptionUI; LoadLicenseInfoAsync
    /// reads it to decide on the release action.
    /// </summary>
    [ObservableProperty]
    private bool _isLoggedIn;

    [ObservableProperty]
    private bool _isAccountSectionVisible;

    /// <summary>Credentials file exists but no confirmed session — re-login required.</summary>
    [ObservableProperty]
    private bool _isSessionStale;

    [ObservableProperty]
    private string _connectedUser = "";

    [ObservableProperty]
    private bool _isConnectedUserVisible;

    // State-aware trial/subscription action.
    [ObservableProperty]
    private bool _isSubscribeActionVisible;

    // Drives the license indicator (LicenseBadge): on for Subscribed/Trial only.
    [ObservableProperty]
    private bool _isLicenseValid;

    /// <summary>
    /// True while a sign-in call is in flight; the device-release commands refuse to start during
    /// it.
    /// </summary>
    [ObservableProperty]
    private bool _isLoggingIn;

    // Device-swap self-serve: visible only when SIGNED IN and an
    // active subscription exists (no "current device" state exists client-side).
    [ObservableProperty]
    private bool _isReleaseActionVisible;

    /// <summary>
    /// Shows the confirm prompt between AskReleaseDevice and Confirm/CancelReleaseDevice;
    /// UpdateSubscriptionUI also hides it when signed out.
    /// </summary>
    [ObservableProperty]
    private bool _isReleaseConfirmVisible;

    /// <summary>
    /// Blocks a second release while one runs; it is cleared in a finally block.
    /// </summary>
    [ObservableProperty]
    private bool _isReleasingDevice;

    /// <summary>Test seam: replaces the real ReleaseDeviceAsync call when set (no network in unit tests).</summary>
    internal Func<Task<DeviceReleaseResult?>>? ReleaseDeviceOverride { get; set; }

    public LicenseViewModel(SubscriptionManagerV2? subscriptionManager, LicenseConfiguration? licenseConfig)
    {
        _subscriptionManager = subscriptionManager;
        _licenseConfig = licenseConfig;
    }

    // Parameterless constructor for XAML designer
    public LicenseViewModel() : this(null, null) { }

    /// <summary>Resolves telemetry lazily (no-op when DI is absent or telemetry is off).</summary>
    private static ITelemetryClient? Telemetry() => App.Services?.GetService<ITelemetryClient>();

    /// <summary>
    /// Order matters: the account section and subscribe action are set before any network call,
    /// then the heartbeat runs, then the licence read and the server revalidation, and only then
    /// the badge texts. Any exception from the licence service ends in the generic error text,
    /// while the account section stays as already set.
    /// </summary>
    [RelayCommand]
    private async Task LoadLicenseInfoAsync()
    {
        if (_subscriptionManager == null) return;

        try
        {
            // The account section is set up first so the Subscribe action is never gated
            // on network success — "no licence? subscribe" must always be visible.
            UpdateSubscriptionUI();

            // Recover the licence/session badge without blocking startup.
            // A failed/slow call simply leaves the badge at its default until the next refresh.
            try
            {
                // The five-second token bounds how long the heartbeat can delay the badge; a
                // timeout or any other failure is swallowed by the empty catch.
                using var heartbeatCts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                await _subscriptionManager.SendHeartbeatAsync(heartbeatCts.Token);
            }
            catch { }

            var licenseService = _subscriptionManager.V1.LicenseService;
            var license = await licenseService.GetCurrentLicenseReadOnlyAsync();

            // IsLicenseCurrentlyValidAsync revalidates against the server (the subscription may have lapsed).
            var isLicenseValid = await licenseService.IsLicenseCurrentlyValidAsync();
            // Set before the status texts so the badge follows the server verdict even when the
            // licence is null or a trial.
            IsLicenseValid = isLicenseValid;
            // This only turns the release action on and never turns it off, so a false left by
            // UpdateSubscriptionUI stays unless all four conditions hold.
            if (IsLoggedIn && isLicenseValid && license != null
                && !LicenseBadge.IsTrial(license))
                IsReleaseActionVisible = true;

            // No local licence: stop after the status texts, leaving the account-section values
            // set earlier untouched.
            if (license == null)
            {
                LicenseStatusText = "No license found";
                LicenseStatusColor = "#FF9B7A";
                ExpirationText = "Sign in to activate your subscription.";
                return;
            }

            // Trial licences are judged by their own expiry date, not by isLicenseValid.
            if (license.LicenseType == LicenseType.Trial)
            {
                // Days are rounded up and floored at zero. An expiry 2.3 days away shows 3 days;
                // an expiry already past, or no date at all, gives 0 and falls to Trial Expired.
                var days = license.ExpirationDate is null
                    ? 0
                    : Math.Max(0, (int)Math.Ceiling((license.ExpirationDate.Value - DateTime.UtcNow).TotalDays));
                if (days > 0)
                {
                    LicenseStatusText = $"Trial: {days} days remaining";
                    LicenseStatusColor = days <= 7 ? "#F5B83D" : "#7FD6B2";
                    ExpirationText = $"Expires: {license.ExpirationDate:yyyy-MM-dd}";
                }
                else
                {
                    LicenseStatusText = "Trial Expired";
                    LicenseStatusColor = "#FF9B7A";
                    ExpirationText = "Sign in and subscribe to continue.";
                }
            }
            else if (isLicenseValid)
            {
                // Dates live in the live subscription (the refresh rewrites the local copy).
                LicenseStatusText = $"Licensed: {license.LicenseType}";
                LicenseStatusColor = "#7FD6B2";
                // The period end counts only while the manager's cached status is active;
                // otherwise only the licence's own date is used.
                var subEnd = _subscriptionManager.CurrentStatus?.IsActive == true
                    ? _subscriptionManager.CurrentStatus.CurrentPeriodEnd
                    : null;
                // Takes the later of the two dates when both exist, else whichever one is present.
                // For example, a period end 40 days out and a licence expiry 10 days out give 40.
                var expires = subEnd is DateTime s && license.ExpirationDate is DateTime l
                    ? (s > l ? s : l)
                    : subEnd ?? license.ExpirationDate;
                // When the live period end beats the licence date, or the licence has no date, the
                // subscription banner set by UpdateSubscriptionUI earlier in this call is hidden
                // again.
                if (expires is DateTime exp)
                {
                    // TimeSpan.Days truncates, so 10.9 days shows as 10.
                    var daysLeft = (exp - DateTime.UtcNow).Days;
                    // More than 1825 whole days left is labelled manual-grant instead of showing
                    // the count.
                    ExpirationText = daysLeft > 1825
                        ? $"Active until {exp:yyyy-MM-dd} (manual-grant)"
                        : $"Active until {exp:yyyy-MM-dd} ({daysLeft} days)";
                    // A manual-grant subscription period end is a far-future sentinel — the
                    // entitlement never lapses. Hide the scary "No active subscription" banner.
                    if (subEnd is DateTime se && (license.ExpirationDate is not DateTime le || se > le))
                        IsSubscriptionStatusVisible = false;
                }
                else
                {
                    // A valid paid licence with neither date is shown as lifetime.
                    ExpirationText = "Lifetime License";
                }
            }
            else
            {
                // A paid licence that the server no longer confirms.
                LicenseStatusText = "License Expired";
                LicenseStatusColor = "#FF9B7A";
                ExpirationText = "Sign in and subscribe to renew.";
            }
        }
        catch (Exception)
        {
            // Only the status line changes here; the expiration text keeps whatever it held.
            LicenseStatusText = "Error loading license";
            LicenseStatusColor = "#FF9B7A";
        }
    }

    /// <summary>
    /// Outcomes are checked in a fixed order: lockout, empty fields, then the server status as
    /// suspended, active, inactive but subscribable, and finally wrong credentials. Only that last
    /// branch counts a failure. The finally block clears IsLoggingIn on every path.
    /// </summary>
    [RelayCommand]
    private async Task LoginAsync()
    {
        if (_subscriptionManager == null) return;

        try
        {
            // Preferences are reloaded from disk on every attempt so the counter and lockout
            // survive restarts.
            var prefs = AppPreferences.Load(AppPreferences.DefaultPath);

            // Check rate limit
            var remaining = GetRemainingLockout(prefs);
            if (remaining > TimeSpan.Zero)
            {
                // Remaining time is rounded up, so 90 seconds left shows as 2 minutes.
                var mins = (int)Math.Ceiling(remaining.TotalMinutes);
                ShowLoginMessage($"Too many failed attempts. Please wait {mins} minute{(mins > 1 ? "s" : "")}.", true);
                return;
            }

            // The email is trimmed, but the password is sent exactly as typed.
            var email = Email?.Trim();
            var password = Password;

            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                ShowLoginMessage("Please enter your email and password.", true);
                return;
            }

            // Set only after the local checks pass; the finally block clears it again.
            IsLoggingIn = true;
            IsLoginMessageVisible = false;

            // Subscriptions are the only licensing path.
            var status = await _subscriptionManager.LoginAsync(email, password);

            // Account exists but is suspended
            if (status.Status == "suspended")
            {
                // A suspended account neither counts as a failed attempt nor resets the counter;
                // only the password field is cleared.
                Password = string.Empty;
                Telemetry()?.Track("auth", "login_failure", new { method = "suspended" });
                ShowLoginMessage("This account is suspended. Please contact support@calbero.com.", true);
                return;
            }

            if (status.IsActive)
            {
                // A successful sign-in clears the failure counter and lockout before anything
                // else.
                ResetLockout(prefs);
                Password = string.Empty;

                RememberSignIn(status);

                // Re-fetch after login so the ExpirationText is accurate (the server
                // grant may have changed during login).
                var license = await _subscriptionManager.V1.LicenseService.GetCurrentLicenseReadOnlyAsync();

                // AUTHORITATIVE result: the refresh's 403 verdict wins over
                // any stale local cache — never revive a lapsed/over-quota licence on login.
                var licenseValid = await _subscriptionManager.V1.LicenseService.IsLicenseCurrentlyValidAsync();
                // Activation needs a server-valid, non-trial licence, so a valid trial still
                // counts as not activated.
                IsLicenseValid = licenseValid;

                bool isActivated = licenseValid && license != null
                    && !LicenseBadge.IsTrial(license);

                Telemetry()?.Track("auth", "login_success", new { method = "password" });
                // When not activated, a renewal message built from the manager's last renewal
                // result takes precedence; if that yields null, the pending text is shown instead.
                var renewMessage = isActivated
                    ? null
                    : LicenseMessages.Renewal(_subscriptionManager.LastRenewalResult);
                if (renewMessage is not null)
                    ShowLoginMessage(renewMessage, true);
                else
                    ShowLoginMessage(
                        isActivated ? "License activated!" : "Subscription active, license pending.",
                        false);
                // UpdateSubscriptionUI must run first because LoadLicenseInfoAsync reads
                // IsLoggedIn for the release action. The reload repeats the heartbeat and the
                // revalidation.
                UpdateSubscriptionUI();
                await LoadLicenseInfoAsync();
                return;
            }

            // Credentials are valid but the account holds no subscription
            // (`none`, `canceled`, `expired`, `past_due`): show the subscribe CTA, keep them
            // signed in.
            var canSubscribe = status.Status is "none" or "canceled" or "expired" or "past_due";

            if (canSubscribe)
            {
                // These statuses mean the credentials were accepted, so the lockout is reset and
                // the user stays signed in.
                ResetLockout(prefs);
                Password = string.Empty;

                // status.IsActive is false here, so this clears any remembered product type.
                RememberSignIn(status);

                UpdateSubscriptionUI();
                ShowLoginMessage("No active subscription.", true);
                return;
            }

            // Credentials are wrong — increment failed attempts
            Password = string.Empty;
            // Any other status is treated as wrong credentials and counted.
            prefs.FailedLoginAttempts++;

            if (prefs.FailedLoginAttempts >= MaxAttemptsBeforeLockout)
            {
                // The wait doubles with each failure from the fifth on: 5th failure gives exponent
                // 0 and 5 minutes, the 6th gives 10, the 7th 20. The exponent is capped at 16,
                // which is 327,680 minutes, so both the power and the int product stay in range.
                int exponent = Math.Min(prefs.FailedLoginAttempts - MaxAttemptsBeforeLockout, 16);
                int lockoutMinutes = BaseLockoutMinutes * (int)Math.Pow(2, exponent);
                prefs.LockoutUntilUtc = DateTime.UtcNow.AddMinutes(lockoutMinutes);
                SafeSavePrefs(prefs);

                Telemetry()?.Track("auth", "login_failure", new { method = "rate_limited" });
                ShowLoginMessage($"Too many failed attempts. Please wait {lockoutMinutes} minute{(lockoutMinutes > 1 ? "s" : "")}.", true);
                return;
            }

            SafeSavePrefs(prefs);

            // The counter is below five here, so attemptsLeft is 1 to 4. The suffix appears from
            // the second failure: 2 failures give "(3 attempts remaining)", 4 give "(1 attempt
            // remaining)".
            var attemptsLeft = MaxAttemptsBeforeLockout - prefs.FailedLoginAttempts;
            string msg = status.ErrorMessage ?? "Authentication failed";
            if (attemptsLeft <= 3)
            {
                msg += $" ({attemptsLeft} attempt{(attemptsLeft > 1 ? "s" : "")} remaining)";
            }
            Telemetry()?.Track("auth", "login_failure", new { method = "bad_password" });
            ShowLoginMessage(msg, true);
        }
        catch (Exception)
        {
            // Any exception in the try body shows this text and leaves the failure counter
            // unchanged.
            ShowLoginMessage("Connection failed. Please try again.", true);
        }
        finally
        {
            IsLoggingIn = false;
        }
    }

    // MARK: - Sign-in persistence

    private static void RememberSignIn(SubscriptionStatus status)
    {
        // Loads a fresh copy of the preferences instead of reusing the caller's, then saves it; a
        // null product type is written when the status is not active.
        var prefs = AppPreferences.Load(AppPreferences.DefaultPath);
        prefs.LastSubscriptionProductType = status.IsActive ? status.ProductType : null;
        SafeSavePrefs(prefs);
    }

    private static void ForgetSubscriptionType()
    {
        var prefs = AppPreferences.Load(AppPreferences.DefaultPath);
        // Skips the disk write when nothing is remembered.
        if (prefs.LastSubscriptionProductType == null) return;
        prefs.LastSubscriptionProductType = null;
        SafeSavePrefs(prefs);
    }

    // MARK: - Rate Limiting Helpers

    private static TimeSpan GetRemainingLockout(AppPreferences prefs)
    {
        // No lockout below the threshold. At or above it, a lockout that has passed returns zero,
        // but the counter stays, so the next failure locks again with a doubled wait.
        if (prefs.FailedLoginAttempts < MaxAttemptsBeforeLockout) return TimeSpan.Zero;
        if (prefs.LockoutUntilUtc == null) return TimeSpan.Zero;
        var remaining = prefs.LockoutUntilUtc.Value - DateTime.UtcNow;
        return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
    }

    private static void ResetLockout(AppPreferences prefs)
    {
        // Writes only when there is something to clear.
        if (prefs.FailedLoginAttempts > 0 || prefs.LockoutUntilUtc != null)
        {
            prefs.FailedLoginAttempts = 0;
            prefs.LockoutUntilUtc = null;
            SafeSavePrefs(prefs);
        }
    }

    private static void SafeSavePrefs(AppPreferences prefs)
    {
        // Save failures are swallowed so persistence never aborts a sign-in or sign-out; the file
        // on disk then keeps its previous state.
        try { prefs.Save(AppPreferences.DefaultPath); }
        catch (Exception) { /* Best-effort */ }
    }

    /// <summary>
    /// Server logout, local licence deletion, forgetting the product type, UI refresh and badge
    /// reload run in that order. The reload must follow the deletion and cache invalidation so it
    /// no longer finds the paid licence. The sign-in fields are cleared last.
    /// </summary>
    [RelayCommand]
    private async Task LogoutAsync()
    {
        try
        {
            // Best effort /deactivate FIRST (network may fail — local cleanup always
            // proceeds), then make LoadLicenseInfoAsync's cache-only check see nothing.
            await _subscriptionManager!.LogoutAsync();
            await DeleteLocalLicenseArtefactsAsync();

            ForgetSubscriptionType();

            Telemetry()?.Track("auth", "logout");
            UpdateSubscriptionUI();
            await LoadLicenseInfoAsync();

            // Clear the sign-in fields last.
            Email = string.Empty;
            Password = string.Empty;
            IsLoginMessageVisible = false;
        }
        catch (Exception)
        {
            // Best-effort
        }
    }

    /// <summary>
    /// Removes the local licence artefacts so a later valid subscription always starts
    /// clean. Never deletes trial licences (LicenseBadge.IsTrial rule).
    /// </summary>
    private async Task DeleteLocalLicenseArtefactsAsync()
    {
        // With no configuration or no app folder there is nothing to delete.
        if (_licenseConfig == null || !Directory.Exists(_appDataDir)) return;

        var licenseService = _subscriptionManager!.V1.LicenseService;
        // The current licence is read before deletion because DeletePaidLicenseFile uses it to
        // decide whether the file holds a trial.
        var current = await licenseService.GetCurrentLicenseReadOnlyAsync();

        var licenseFile = Path.Combine(_appDataDir, _licenseConfig.LicenseFileName);
        // File deletion runs on the thread pool.
        await Task.Run(() => DeletePaidLicenseFile(licenseFile, current));
        // Invalidation follows the deletion so the next read goes back to disk rather than a
        // cached licence.
        licenseService.InvalidateCache();
    }

    /// <summary>
    /// Deletes the paid-licence artefact for the local sign-out. Never touches trial
    /// licences (LicenseBadge.IsTrial rule).
    /// </summary>
    internal static bool DeletePaidLicenseFile(string licenseFile, LicenseInfo? current)
    {
        // Returns false and leaves the file when the licence is unknown or a trial. It returns
        // true only when an existing file was deleted, and false for a missing file or an IO
        // error.
        if (current is null || global::AutoMouseMove.Services.Licensing.LicenseBadge.IsTrial(current))
            return false;
        try
        {
            if (!File.Exists(licenseFile)) return false;
            File.Delete(licenseFile);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    [RelayCommand]
    private void Continue()
    {
        // The host decides what happens; with no subscriber this does nothing.
        ContinueRequested?.Invoke();
    }

    // MARK: - Account URL actions (browser-based account management)

    [RelayCommand]
    private static void OpenForgotPassword()
    {
        OpenUrl("https://calbero.com/ForgotPassword");
    }

    [RelayCommand]
    private static void OpenCreateAccount()
    {
        OpenUrl("https://calbero.com/Register");
    }

    [RelayCommand]
    private void OpenSubscribe()
    {
        // Checkout start is tracked before the browser opens, then SubscribeOpened listeners are
        // notified.
        Telemetry()?.Track("subscription", "checkout_started", new { productType = "app_auto_mouse_move" });
        OpenUrl("https://calbero.com/AutoMouseMoveAbo");
        SubscribeOpened?.Invoke();
    }

    [RelayCommand]
    private static void OpenAccount()
    {
        // Opens the same page as OpenSubscribe, but without telemetry and without raising
        // SubscribeOpened.
        OpenUrl("https://calbero.com/AutoMouseMoveAbo");
    }

    [RelayCommand]
    private void AskReleaseDevice()
    {
        // Ignored while a sign-in or a release is running.
        if (IsLoggingIn || IsReleasingDevice) return;
        IsReleaseConfirmVisible = true;
    }

    [RelayCommand]
    private void CancelReleaseDevice()
    {
        IsReleaseConfirmVisible = false;
    }

    [RelayCommand]
    private async Task ConfirmReleaseDeviceAsync()
    {
        // Same guard as AskReleaseDevice, repeated because this command can be invoked directly.
        if (IsLoggingIn || IsReleasingDevice) return;
        IsReleaseConfirmVisible = false;
        IsReleasingDevice = true;
        try
        {
            DeviceReleaseResult? result;
            try
            {
                // The test override is awaited directly; otherwise the manager call runs on the
                // thread pool.
                result = ReleaseDeviceOverride is not null
                    ? await ReleaseDeviceOverride()
                    // Sync HttpClient I/O underneath — keep it off the UI thread.
                    : await Task.Run(() => _subscriptionManager!.ReleaseDeviceAsync());
            }
            catch (Exception)
            {
                // Any failure becomes a null result, which LicenseMessages.Release turns into the
                // message and the success flag.
                result = null;
            }
            var (message, success) = LicenseMessages.Release(result);
            // The message is shown after LogoutAsync because logout hides the login message;
            // showing it first would lose it.
            if (success && _subscriptionManager != null)
                await LogoutAsync(); // wipes local caches like a normal logout, then clears fields
            ShowLoginMessage(message, isError: !success);
        }
        finally
        {
            IsReleasingDevice = false;
        }
    }

    // MARK: - Account Management

    private void UpdateSubscriptionUI()
    {
        if (_subscriptionManager == null) return;

        // Signed-in state comes from the manager, and the credentials file only marks a stale
        // session. A file present while signed out sets IsSessionStale and keeps the account
        // section visible so the user can sign in again.
        var loggedIn = _subscriptionManager.IsLoggedIn;
        var credentialsFileExists = File.Exists(Path.Combine(_appDataDir, CredentialsFileName));
        IsLoggedIn = loggedIn;
        IsSessionStale = credentialsFileExists && !loggedIn;
        IsAccountSectionVisible = loggedIn || credentialsFileExists;

        if (loggedIn)
        {
            var connectedIdentity = _subscriptionManager.UserEmail ?? _subscriptionManager.Username;
            ConnectedUser = connectedIdentity ?? string.Empty;
            IsConnectedUserVisible = !string.IsNullOrEmpty(connectedIdentity);

            // Four cases: active (trialing shown as Trial), "none", any other named status, or no
            // status at all, which hides the line.
            var status = _subscriptionManager.CurrentStatus;
            bool isActive = status?.IsActive ?? false;
            if (status != null && isActive)
            {
                IsSubscriptionStatusVisible = true;
                var statusDisplay = status.Status == "trialing" ? "Trial" : "Active";
                SubscriptionStatusText = $"Subscription: {statusDisplay}";
                if (status.CurrentPeriodEnd.HasValue)
                    SubscriptionStatusText += $" (until {status.CurrentPeriodEnd:yyyy-MM-dd})";
                SubscriptionStatusColor = "#7FD6B2";
            }
            else if (status != null && status.Status == "none")
            {
                IsSubscriptionStatusVisible = true;
                SubscriptionStatusText = "No active subscription";
                SubscriptionStatusColor = "#F5B83D";
            }
            else if (status != null)
            {
                IsSubscriptionStatusVisible = true;
                SubscriptionStatusText = $"Subscription: {status.Status}";
                SubscriptionStatusColor = "#FF9B7A";
            }
            else
            {
                IsSubscriptionStatusVisible = false;
            }

            // An active subscription shows the release action and an inactive one shows the
            // subscribe action, so this code never makes both visible.
            IsSubscribeActionVisible = !isActive;
            IsReleaseActionVisible = isActive;
        }
        else
        {
            // Signed out hides every account action, including a pending release confirmation.
            ConnectedUser = string.Empty;
            IsConnectedUserVisible = false;
            IsSubscriptionStatusVisible = false;
            IsSubscribeActionVisible = false;
            IsReleaseActionVisible = false;
            IsReleaseConfirmVisible = false;
        }
    }

    private void ShowLoginMessage(string message, bool isError)
    {
        LoginMessage = message;
        // isError picks between the two colours; visibility is set last, after the text and
        // colour.
        LoginMessageColor = isError ? "#FF9B7A" : "#7FD6B2";
        IsLoginMessageVisible = true;
    }

    private static void OpenUrl(string url)
    {
        // Launcher failures are swallowed so opening a page never throws out of a command.
        try { UrlLauncher.Open(url); }
        catch (Exception) { /* Best-effort */ }
    }
}
