using AutoMouseMove.Services;
using AutoMouseMove.Services.Licensing;
using AutoMouseMove.ViewModels;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using CalbeRo.Licensing;
using Licensing.Models;
using Licensing.Services.V2;

namespace AutoMouseMove.Tests;

public class LicenseGateTests
{
    private static readonly DateTimeOffset Now = new(2030, 6, 15, 12, 0, 0, TimeSpan.Zero);

    [AvaloniaFact]
    public async Task Invalid_licence_blocks_and_a_valid_one_unblocks_and_restarts()
    {
        var rig = new Rig();
        var port = new FakeLicensePort();
        var window = rig.Create(port);
        var toggle = Rig.Find<ToggleSwitch>(window, "ChkActive");
        var buy = Rig.Find<Button>(window, "BtnBuyLicense");

        Assert.False(await window.EnsureLicensedAsync());
        Assert.True(window.IsLicenseBlocked);
        Assert.False(toggle.IsChecked);
        Assert.True(buy.IsVisible);
        Assert.False(window.IsMoveTimerRunning);
        Assert.Equal("License required", Rig.Find<TextBlock>(window, "LblStatus").Text);
        Assert.Equal("No license found", Rig.Find<TextBlock>(window, "LicenseStatusText").Text);
        // The wish to run survives the block.
        Assert.True(rig.Prefs.IsActive);

        port.License = FakeLicensePort.Paid(DateTime.UtcNow.AddDays(30));
        port.Valid = true;
        Assert.True(await window.EnsureLicensedAsync());
        Assert.False(window.IsLicenseBlocked);
        Assert.True(toggle.IsChecked);
        Assert.False(buy.IsVisible);
        Assert.True(window.IsMoveTimerRunning);
        Assert.True(rig.KeepAwake.Enabled);
        Assert.Equal("Running", Rig.Find<TextBlock>(window, "LblStatus").Text);
    }

    [AvaloniaFact]
    public async Task An_ended_trial_says_so_and_toggling_on_stays_blocked()
    {
        var port = new FakeLicensePort { License = FakeLicensePort.Trial(DateTime.UtcNow.AddDays(-1)) };
        var window = new Rig().Create(port);
        await window.EnsureLicensedAsync();
        Assert.Equal("Trial ended", Rig.Find<TextBlock>(window, "LblStatus").Text);

        Rig.Find<ToggleSwitch>(window, "ChkActive").IsChecked = true;
        Assert.False(window.IsMoveTimerRunning);
        Assert.False(Rig.Find<ToggleSwitch>(window, "ChkActive").IsChecked);
        Assert.NotNull(window.OpenLicenseDialog);
    }

    [AvaloniaFact]
    public async Task Renewal_needs_a_stored_licence_and_a_signed_in_user_and_is_reused_for_an_hour()
    {
        var port = new FakeLicensePort { LoggedIn = true };
        var window = new Rig().Create(port);
        window.Clock = () => Now;
        await window.EnsureLicensedAsync();
        Assert.Equal(0, port.RenewCalls);

        port.License = FakeLicensePort.Paid(Now.UtcDateTime.AddDays(-1));
        port.LoggedIn = false;
        await window.EnsureLicensedAsync();
        Assert.Equal(0, port.RenewCalls);

        port.LoggedIn = true;
        await window.EnsureLicensedAsync();
        await window.EnsureLicensedAsync();
        Assert.Equal(1, port.RenewCalls);
        Assert.Equal(LicenseMessages.Renewal(new LicenseRenewalResult { Outcome = LicenseRenewalOutcome.Failed }),
            Rig.Find<TextBlock>(window, "LblLicenseNotice").Text);

        window.Clock = () => Now.AddHours(1);
        port.Renew = () =>
        {
            port.Valid = true;
            return new LicenseRenewalResult { Outcome = LicenseRenewalOutcome.Renewed };
        };
        Assert.True(await window.EnsureLicensedAsync());
        Assert.Equal(2, port.RenewCalls);
    }

    [AvaloniaFact]
    public async Task Proactive_renewal_only_within_seven_days_of_the_end_and_once_a_day()
    {
        var port = new FakeLicensePort { LoggedIn = true, Valid = true, License = FakeLicensePort.Paid(Now.UtcDateTime.AddDays(7)) };
        var window = new Rig().Create(port);
        window.Clock = () => Now;
        await window.RenewBeforeExpiryAsync();
        Assert.Equal(0, port.RenewCalls);

        port.License = FakeLicensePort.Paid(Now.UtcDateTime.AddDays(6));
        await window.RenewBeforeExpiryAsync();
        await window.RenewBeforeExpiryAsync();
        Assert.Equal(1, port.RenewCalls);

        port.License = FakeLicensePort.Trial(Now.UtcDateTime.AddDays(2));
        window.Clock = () => Now.AddDays(1);
        await window.RenewBeforeExpiryAsync();
        Assert.Equal(1, port.RenewCalls);
    }

    [AvaloniaFact]
    public async Task Purchase_recheck_runs_until_a_valid_paid_licence()
    {
        var port = new FakeLicensePort { Valid = true, License = FakeLicensePort.Trial(DateTime.UtcNow.AddDays(3)) };
        var window = new Rig().Create(port);
        window.StartPurchaseRecheck();
        await window.RecheckPurchaseAsync();
        Assert.True(window.IsPurchaseRecheckRunning);

        port.License = FakeLicensePort.Paid(DateTime.UtcNow.AddDays(30));
        await window.RecheckPurchaseAsync();
        Assert.False(window.IsPurchaseRecheckRunning);
    }

    [AvaloniaFact]
    public async Task Subscribe_reminder_shows_once_per_local_day()
    {
        var rig = new Rig();
        var port = new FakeLicensePort { Valid = true, License = FakeLicensePort.Trial(Now.UtcDateTime.AddDays(5)) };
        var window = rig.Create(port);
        window.Clock = () => Now;

        await window.TryShowSubscribePromptAsync();
        var reminder = Assert.IsType<Views.LicenseExpiredDialog>(window.OpenLicenseDialog);
        Assert.Equal(5, reminder.TrialDaysLeft);
        reminder.Close();

        await window.TryShowSubscribePromptAsync();
        Assert.Null(window.OpenLicenseDialog);

        window.Clock = () => Now.AddDays(1);
        await window.TryShowSubscribePromptAsync();
        Assert.NotNull(window.OpenLicenseDialog);
        Assert.Equal(SubscribePrompt.LocalDay(Now.AddDays(1)), rig.Prefs.SubscribePromptLastShownOn);
    }

    [AvaloniaFact]
    public async Task A_port_change_refreshes_the_gate()
    {
        var port = new FakeLicensePort();
        var window = new Rig().Create(port);
        await window.EnsureLicensedAsync();
        port.Valid = true;
        port.License = FakeLicensePort.Paid(DateTime.UtcNow.AddDays(30));
        port.RaiseChanged();
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Assert.False(window.IsLicenseBlocked);
    }
}

public class LicenseRuleTests
{
    private static readonly DateTime Now = new(2030, 6, 15, 12, 0, 0, DateTimeKind.Utc);

    [Fact]
    public void Badge_kinds_and_texts()
    {
        var active = new SubscriptionStatus { IsActive = true, CurrentPeriodEnd = Now.AddDays(20) };
        var paid = FakeLicensePort.Paid(Now.AddDays(10));
        Assert.Equal(LicenseBadgeKind.Missing, LicenseBadge.Describe(null, null, null, false, Now));
        Assert.Equal(LicenseBadgeKind.Trial, LicenseBadge.Describe(FakeLicensePort.Trial(Now.AddHours(1)), null, null, true, Now));
        Assert.Equal(LicenseBadgeKind.TrialEnded, LicenseBadge.Describe(FakeLicensePort.Trial(Now), null, null, true, Now));
        Assert.Equal(LicenseBadgeKind.AppSubscription, LicenseBadge.Describe(paid, active, LicenseBadge.AppProductType, true, Now));
        Assert.Equal(LicenseBadgeKind.Pro, LicenseBadge.Describe(paid, null, "pro_all_apps", true, Now));
        Assert.Equal(LicenseBadgeKind.Expired, LicenseBadge.Describe(paid, null, null, false, Now));

        Assert.Equal("Trial: 2 days remaining", LicenseBadge.Text(LicenseBadgeKind.Trial, FakeLicensePort.Trial(Now.AddDays(1.2)), null, Now));
        Assert.Equal("Subscription: Active (until 2030-07-05)", LicenseBadge.Text(LicenseBadgeKind.AppSubscription, paid, active, Now));
        Assert.Equal("Subscription: Active (until 2030-06-25)", LicenseBadge.Text(LicenseBadgeKind.AppSubscription, paid, null, Now));
        Assert.Equal("No license found", LicenseBadge.Text(LicenseBadgeKind.Missing, null, null, Now));
    }

    [Fact]
    public void Trial_days_round_up_and_never_go_below_zero()
    {
        Assert.Null(LicenseBadge.TrialDaysLeft(FakeLicensePort.Paid(Now), Now));
        Assert.Equal(7, LicenseBadge.TrialDaysLeft(FakeLicensePort.Trial(Now.AddDays(6.2)), Now));
        Assert.Equal(0, LicenseBadge.TrialDaysLeft(FakeLicensePort.Trial(Now.AddDays(-3)), Now));
        Assert.Equal(0, LicenseBadge.TrialDaysLeft(new LicenseInfo { LicenseType = LicenseType.Trial }, Now));
    }

    [Fact]
    public void Renewal_and_release_messages()
    {
        Assert.Null(LicenseMessages.Renewal(null));
        Assert.Null(LicenseMessages.Renewal(new LicenseRenewalResult { Outcome = LicenseRenewalOutcome.Renewed }));
        var none = LicenseMessages.Renewal(new LicenseRenewalResult { Outcome = LicenseRenewalOutcome.NoActiveSubscription });
        var failed = LicenseMessages.Renewal(new LicenseRenewalResult { Outcome = LicenseRenewalOutcome.Failed });
        Assert.Contains("No active subscription", none);
        Assert.NotEqual(none, failed);

        Assert.False(LicenseMessages.Release(null).Success);
        Assert.True(LicenseMessages.Release(new DeviceReleaseResult { Success = true }).Success);
        Assert.Equal(("Too many releases.", false), LicenseMessages.Release(new DeviceReleaseResult { ErrorMessage = "Too many releases." }));
    }

    [Fact]
    public void Reminder_during_the_last_seven_trial_days_for_non_subscribers_once_a_day()
    {
        var now = new DateTimeOffset(Now);
        var trial = FakeLicensePort.Trial(Now.AddDays(5));
        Assert.True(SubscribePrompt.ShouldShow(trial, null, null, "2030-06-14", now));
        Assert.False(SubscribePrompt.ShouldShow(trial, null, null, SubscribePrompt.LocalDay(now), now));
        Assert.False(SubscribePrompt.ShouldShow(FakeLicensePort.Trial(Now.AddDays(7.5)), null, null, null, now));
        Assert.False(SubscribePrompt.ShouldShow(FakeLicensePort.Trial(Now.AddDays(-1)), null, null, null, now));
        Assert.False(SubscribePrompt.ShouldShow(trial, new SubscriptionStatus { IsActive = true }, null, null, now));
        Assert.False(SubscribePrompt.ShouldShow(trial, null, LicenseBadge.AppProductType, null, now));
        Assert.False(SubscribePrompt.ShouldShow(FakeLicensePort.Paid(Now.AddDays(5)), null, null, null, now));
        // The day is the one of the clock's own offset.
        Assert.Equal("2030-06-16", SubscribePrompt.LocalDay(new DateTimeOffset(2030, 6, 16, 1, 0, 0, TimeSpan.FromHours(2))));
    }
}

public class LicenseViewModelTests
{
    private static LicenseViewModel Refusing() => new(new SubscriptionManagerV2(), new LicenseConfiguration());

    [AvaloniaFact]
    public async Task Sign_in_is_refused_counts_attempts_and_locks_out_on_the_fifth()
    {
        new AppPreferences().Save(AppPreferences.DefaultPath);
        var vm = Refusing();
        await vm.LoadLicenseInfoCommand.ExecuteAsync(null);
        Assert.Equal("No license found", vm.LicenseStatusText);
        Assert.False(vm.IsLicenseValid);

        await vm.LoginCommand.ExecuteAsync(null);
        Assert.Equal("Please enter your email and password.", vm.LoginMessage);

        var messages = new List<string>();
        for (var i = 0; i < 6; i++)
        {
            vm.Email = "user@example.test";
            vm.Password = "wrong";
            await vm.LoginCommand.ExecuteAsync(null);
            messages.Add(vm.LoginMessage);
            Assert.False(vm.IsLoggedIn);
        }
        Assert.Equal("Invalid email or password.", messages[0]);
        Assert.Equal("Invalid email or password. (3 attempts remaining)", messages[1]);
        Assert.Equal("Invalid email or password. (1 attempt remaining)", messages[3]);
        Assert.Equal("Too many failed attempts. Please wait 5 minutes.", messages[4]);
        Assert.StartsWith("Too many failed attempts. Please wait ", messages[5]);
        Assert.Equal(5, AppPreferences.Load(AppPreferences.DefaultPath).FailedLoginAttempts);
        new AppPreferences().Save(AppPreferences.DefaultPath);
    }

    [AvaloniaFact]
    public async Task Release_device_reports_success_and_failure()
    {
        var vm = Refusing();
        vm.ReleaseDeviceOverride = () => Task.FromResult<DeviceReleaseResult?>(new DeviceReleaseResult { Success = true });
        await vm.ConfirmReleaseDeviceCommand.ExecuteAsync(null);
        Assert.Equal((LicenseMessages.Release(new DeviceReleaseResult { Success = true }).Message, "#7FD6B2"), (vm.LoginMessage, vm.LoginMessageColor));
        Assert.False(vm.IsReleasingDevice);

        vm.ReleaseDeviceOverride = () => throw new HttpRequestException();
        await vm.ConfirmReleaseDeviceCommand.ExecuteAsync(null);
        Assert.Equal((LicenseMessages.Release(null).Message, "#FF9B7A"), (vm.LoginMessage, vm.LoginMessageColor));
    }

    [AvaloniaFact]
    public void Buying_leaves_a_checkout_event_in_the_telemetry_file()
    {
        var vm = App.Services!.GetService(typeof(LicenseViewModel)) as LicenseViewModel;
        var opened = false;
        vm!.SubscribeOpened += () => opened = true;
        vm.OpenSubscribeCommand.Execute(null);
        Assert.True(opened);
        var telemetry = File.ReadAllLines(Path.Combine(CalbeRoLicense.LocalAppData, "telemetry.jsonl"));
        Assert.Contains(telemetry, l => l.Contains("\"action\":\"checkout_started\"") && l.Contains("\"product\":\"AutoMouseMove\""));
    }
}
