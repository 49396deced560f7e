using AutoMouseMove.Interfaces;

namespace AutoMouseMove.Services;

/// <summary>The platform implementations for this OS, chosen once at start.</summary>
internal static class OsServices
{
    public static IMouseMover MouseMover { get; }
    public static ICursorPosition Cursor { get; }
    public static Func<TimeSpan?> IdleTime { get; }
    public static IKeepAwakeService KeepAwake { get; }
    public static IStartupManager Startup { get; }

    static OsServices()
    {
        if (OperatingSystem.IsWindows())
        {
            var mouse = new WindowsMouse();
            (MouseMover, Cursor, IdleTime) = (mouse, mouse, WindowsMouse.IdleTime);
            KeepAwake = new WindowsKeepAwake();
            Startup = new WindowsStartupManager();
        }
        else if (OperatingSystem.IsMacOS())
        {
            var mouse = new MacOsMouse();
            (MouseMover, Cursor, IdleTime) = (mouse, mouse, MacOsMouse.IdleTime);
            KeepAwake = new MacOsKeepAwake();
            Startup = new MacOsStartupManager();
        }
        else
        {
            // Touches no X library yet: the display is opened on first use.
            var x11 = new X11Session();
            (MouseMover, Cursor, IdleTime, KeepAwake) = (x11, x11, x11.IdleTime, x11);
            Startup = new LinuxStartupManager();
        }
    }
}
