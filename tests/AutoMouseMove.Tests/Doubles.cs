using AutoMouseMove.Interfaces;
using AutoMouseMove.Services;
using AutoMouseMove.Services.Licensing;
using AutoMouseMove.Services.Updates;
using Avalonia.Controls;
using Licensing.Models;

namespace AutoMouseMove.Tests;

/// <summary>A pointer that follows the moves it is given, unless told to stay put or to fail.</summary>
internal sealed class FakePointer : IMouseMover, ICursorPosition
{
    public int X = 100, Y = 100, Moves;
    public bool Follows = true, MoveSucceeds = true;

    public bool MoveBy(int dx, int dy)
    {
        Moves++;
        if (Follows)
            (X, Y) = (X + dx, Y + dy);
        return MoveSucceeds;
    }

    public bool TryGetPosition(out int x, out int y)
    {
        (x, y) = (X, Y);
        return true;
    }
}

internal sealed class FakeKeepAwake : IKeepAwakeService
{
    public bool Enabled;
    public void Enable() => Enabled = true;
    public void Disable() => Enabled = false;
}

internal sealed class FakeStartup : IStartupManager
{
    public readonly List<string> Calls = [];
    public bool IsEnabled() => false;
    public void Enable() => Calls.Add("Enable");
    public void Disable() => Calls.Add("Disable");
}

/// <summary>A licence port whose answers the test sets.</summary>
internal sealed class FakeLicensePort : ILicensePort
{
    public LicenseInfo? License;
    public bool Valid, LoggedIn;
    public SubscriptionStatus Status = new();
    public int RenewCalls;
    public Func<LicenseRenewalResult> Renew = () => new LicenseRenewalResult { Outcome = LicenseRenewalOutcome.Failed };

    public event EventHandler? Changed;
    public SubscriptionStatus CurrentStatus => Status;
    public bool IsLoggedIn => LoggedIn;
    public Task<LicenseInfo> ReadLicenseAsync() => Task.FromResult(License!);
    public Task<bool> IsLicenseValidAsync() => Task.FromResult(Valid);
    public Task<SubscriptionStatus> CheckSubscriptionAsync() => Task.FromResult(Status);
    public Task<bool> SendHeartbeatAsync(CancellationToken ct) => Task.FromResult(true);

    public Task<LicenseRenewalResult> RenewLicenseAsync()
    {
        RenewCalls++;
        return Task.FromResult(Renew());
    }

    public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

    public static LicenseInfo Paid(DateTime expires) => new() { LicenseType = LicenseType.Subscription, ExpirationDate = expires };
    public static LicenseInfo Trial(DateTime expires) => new() { LicenseType = LicenseType.Trial, ExpirationDate = expires };
}

/// <summary>The main window on test doubles of the OS parts, with a settings file of its own.</summary>
internal sealed class Rig
{
    public readonly FakePointer Pointer = new();
    public readonly FakeKeepAwake KeepAwake = new();
    public readonly FakeStartup Startup = new();
    public readonly string PrefsPath = Path.Combine(Directory.CreateTempSubdirectory("amm-").FullName, "settings.json");
    public TimeSpan? Idle = TimeSpan.FromMinutes(5);
    public Func<Task<UpdateInfo>> CheckForUpdate = () => Task.FromResult(new UpdateInfo());

    public MainWindow Create(ILicensePort? license = null) =>
        new(Pointer, KeepAwake, Startup, PrefsPath, () => CheckForUpdate(), () => null, () => Idle, Pointer, license);

    public AppPreferences Prefs => AppPreferences.Load(PrefsPath);

    public static T Find<T>(Window window, string name) where T : Control => window.FindControl<T>(name)!;
}
