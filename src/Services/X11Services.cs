using System.Runtime.InteropServices;
using AutoMouseMove.Interfaces;

namespace AutoMouseMove.Services;

/// <summary>
/// Pointer moves (XTest), position, idle time and keep-awake (MIT-SCREEN-SAVER) over one X
/// connection of our own. The connection is opened on first use, so creating this never fails;
/// without a display (or a library) moves fail, idle is unknown and keep-awake does nothing.
/// </summary>
internal sealed class X11Session : IMouseMover, ICursorPosition, IKeepAwakeService
{
    private const string LibX11 = "libX11.so.6", LibXtst = "libXtst.so.6", LibXss = "libXss.so.1";

    // Xlib is not thread-safe unless XInitThreads ran first, so every call on the connection
    // is serialized here.
    private readonly Lock _gate = new();
    private IntPtr _display;
    private bool _opened;
    private bool _suspended;

    public bool MoveBy(int dx, int dy) => With(false, d =>
    {
        // Absolute XTest motion from the current place: relative motion would go through pointer
        // acceleration and might not land back exactly. Screen -1 is the pointer's screen.
        if (!QueryPointer(d, out var x, out var y) || XTestFakeMotionEvent(d, -1, x + dx, y + dy, 0) == 0)
            return false;
        _ = XFlush(d);
        return true;
    });

    public bool TryGetPosition(out int x, out int y)
    {
        var (ok, px, py) = With((false, 0, 0), d => QueryPointer(d, out var qx, out var qy) ? (true, qx, qy) : (false, 0, 0));
        (x, y) = (px, py);
        return ok;
    }

    public TimeSpan? IdleTime() => With<TimeSpan?>(null, d =>
        XScreenSaverQueryInfo(d, XDefaultRootWindow(d), out var info) != 0 ? TimeSpan.FromMilliseconds((long)info.Idle) : null);

    // Suspending the screen saver also holds off DPMS blanking, for as long as our connection lives.
    public void Enable() => Suspend(true);

    public void Disable() => Suspend(false);

    private void Suspend(bool suspend) => With(0, d =>
    {
        // The server counts suspensions per client, so a repeated Enable would need as many
        // Disables; only a change is sent, which makes both safe to repeat, as on the other systems.
        if (_suspended == suspend)
            return 0;
        _suspended = suspend;
        XScreenSaverSuspend(d, suspend);
        return XFlush(d);
    });

    private T With<T>(T fallback, Func<IntPtr, T> call)
    {
        lock (_gate)
        {
            try
            {
                if (!_opened)
                {
                    _opened = true;
                    _display = XOpenDisplay(IntPtr.Zero);
                }
                return _display == IntPtr.Zero ? fallback : call(_display);
            }
            // A missing libXtst or libXss only disables that feature.
            catch (Exception e) when (e is DllNotFoundException or EntryPointNotFoundException)
            {
                return fallback;
            }
        }
    }

    private static bool QueryPointer(IntPtr d, out int x, out int y) =>
        XQueryPointer(d, XDefaultRootWindow(d), out _, out _, out x, out y, out _, out _, out _);

    // Window and the unsigned longs are 64-bit on 64-bit Linux; nuint matches on every width.
    [StructLayout(LayoutKind.Sequential)]
    private struct XScreenSaverInfo
    {
        public nuint Window;
        public int State, Kind;
        public nuint TilOrSince, Idle, EventMask;
    }

    [DllImport(LibX11)]
    private static extern IntPtr XOpenDisplay(IntPtr name);

    [DllImport(LibX11)]
    private static extern nuint XDefaultRootWindow(IntPtr display);

    [DllImport(LibX11)]
    private static extern bool XQueryPointer(IntPtr display, nuint window, out nuint root, out nuint child,
        out int rootX, out int rootY, out int winX, out int winY, out uint mask);

    [DllImport(LibX11)]
    private static extern int XFlush(IntPtr display);

    [DllImport(LibXtst)]
    private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, nuint delay);

    // Fills our own struct instead of XScreenSaverAllocInfo + XFree: same layout, nothing to free.
    [DllImport(LibXss)]
    private static extern int XScreenSaverQueryInfo(IntPtr display, nuint drawable, out XScreenSaverInfo info);

    [DllImport(LibXss)]
    private static extern void XScreenSaverSuspend(IntPtr display, bool suspend);
}

/// <summary>Starts the app at login through an XDG autostart entry.</summary>
internal sealed class LinuxStartupManager : IStartupManager
{
    // Resolved on every call, so a changed HOME or XDG_CONFIG_HOME is honoured.
    private static string DesktopFilePath
    {
        get
        {
            var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // DoNotVerify: a missing home folder would otherwise give "" and a path relative to the
            // working directory.
            if (string.IsNullOrEmpty(config))
                config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile,
                    Environment.SpecialFolderOption.DoNotVerify), ".config");
            return Path.Combine(config, "autostart", "AutoMouseMove.desktop");
        }
    }

    public bool IsEnabled() => File.Exists(DesktopFilePath);

    public void Enable()
    {
        var path = DesktopFilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, $"""
            [Desktop Entry]
            Type=Application
            Name=Auto Mouse Move
            Exec="{Environment.ProcessPath}"
            X-GNOME-Autostart-enabled=true

            """);
    }

    public void Disable()
    {
        // File.Delete throws when the folder itself is missing.
        if (IsEnabled())
            File.Delete(DesktopFilePath);
    }
}
