using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using AutoMouseMove.Interfaces;

namespace AutoMouseMove.Services;

/// <summary>Pointer moves, position and idle time through CoreGraphics events.</summary>
internal sealed class MacOsMouse : IMouseMover, ICursorPosition
{
    private const string CoreGraphics = "/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices";
    private const string CoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
    private const uint MouseMoved = 5;      // kCGEventMouseMoved
    private const uint HidEventTap = 0;     // kCGHIDEventTap
    private const int HidSystemState = 1;   // kCGEventSourceStateHIDSystemState
    private const uint AnyInputEvent = ~0u; // kCGAnyInputEventType

    public bool MoveBy(int dx, int dy)
    {
        if (!TryGetPoint(out var p))
            return false;
        var ev = CGEventCreateMouseEvent(IntPtr.Zero, MouseMoved, new CGPoint { X = p.X + dx, Y = p.Y + dy }, 0);
        if (ev == IntPtr.Zero)
            return false;
        // Without the Accessibility permission the post is silently dropped; the jiggler sees the
        // pointer not moving and reports Blocked.
        CGEventPost(HidEventTap, ev);
        CFRelease(ev);
        return true;
    }

    public bool TryGetPosition(out int x, out int y)
    {
        var ok = TryGetPoint(out var p);
        (x, y) = ((int)Math.Round(p.X), (int)Math.Round(p.Y));
        return ok;
    }

    public static TimeSpan? IdleTime() => TimeSpan.FromSeconds(CGEventSourceSecondsSinceLastEventType(HidSystemState, AnyInputEvent));

    // An empty event carries the current pointer location.
    private static bool TryGetPoint(out CGPoint point)
    {
        point = default;
        var ev = CGEventCreate(IntPtr.Zero);
        if (ev == IntPtr.Zero)
            return false;
        point = CGEventGetLocation(ev);
        CFRelease(ev);
        return true;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct CGPoint { public double X, Y; }

    [DllImport(CoreGraphics)]
    private static extern IntPtr CGEventCreate(IntPtr source);

    [DllImport(CoreGraphics)]
    private static extern CGPoint CGEventGetLocation(IntPtr ev);

    [DllImport(CoreGraphics)]
    private static extern IntPtr CGEventCreateMouseEvent(IntPtr source, uint type, CGPoint position, uint button);

    [DllImport(CoreGraphics)]
    private static extern void CGEventPost(uint tap, IntPtr ev);

    [DllImport(CoreGraphics)]
    private static extern double CGEventSourceSecondsSinceLastEventType(int stateId, uint eventType);

    [DllImport(CoreFoundation)]
    private static extern void CFRelease(IntPtr obj);
}

/// <summary>Keeps display and system awake with a <c>caffeinate</c> child process.</summary>
internal sealed class MacOsKeepAwake : IKeepAwakeService
{
    private Process? _caffeinate;

    public void Enable()
    {
        if (_caffeinate is { HasExited: false })
            return;
        _caffeinate?.Dispose();
        // -d display, -i system; -w ends it with our process even if we crash.
        _caffeinate = Process.Start(new ProcessStartInfo("/usr/bin/caffeinate")
        {
            ArgumentList = { "-di", "-w", Environment.ProcessId.ToString(CultureInfo.InvariantCulture) },
        });
    }

    public void Disable()
    {
        if (_caffeinate is null)
            return;
        if (!_caffeinate.HasExited)
            _caffeinate.Kill();
        _caffeinate.Dispose();
        _caffeinate = null;
    }
}

/// <summary>Starts the app at login through a LaunchAgent in ~/Library/LaunchAgents.</summary>
internal sealed class MacOsStartupManager : IStartupManager
{
    private const string Label = "AutoMouseMove";

    private static string PlistPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify),
        "Library", "LaunchAgents", Label + ".plist");

    public bool IsEnabled() => File.Exists(PlistPath);

    public void Enable()
    {
        var path = PlistPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, $"""
            <?xml version="1.0" encoding="UTF-8"?>
            <!DOCTYPE plist PUBLIC "-//Apple//DTD PLIST 1.0//EN" "http://www.apple.com/DTDs/PropertyList-1.0.dtd">
            <plist version="1.0">
            <dict>
              <key>Label</key>
              <string>{Label}</string>
              <key>ProgramArguments</key>
              <array>
                <string>{SecurityElement.Escape(Environment.ProcessPath)}</string>
              </array>
              <key>RunAtLoad</key>
              <true/>
            </dict>
            </plist>

            """);
    }

    public void Disable()
    {
        // File.Delete throws when the folder itself is missing.
        if (IsEnabled())
            File.Delete(PlistPath);
    }
}
