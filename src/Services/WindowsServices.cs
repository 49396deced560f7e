using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using AutoMouseMove.Interfaces;
using Microsoft.Win32;

namespace AutoMouseMove.Services;

/// <summary>Pointer moves, position and idle time through user32.</summary>
internal sealed class WindowsMouse : IMouseMover, ICursorPosition
{
    private const uint InputMouse = 0;
    private const uint MouseEventFMove = 0x0001;

    public bool MoveBy(int dx, int dy)
    {
        var input = new Input { Type = InputMouse, Mouse = new MouseInput { Dx = dx, Dy = dy, Flags = MouseEventFMove } };
        // SendInput injects into the input stream, so Windows resets its idle timer. It returns 0
        // when blocked (secure desktop, a higher-integrity foreground window).
        return SendInput(1, ref input, Marshal.SizeOf<Input>()) == 1;
    }

    public bool TryGetPosition(out int x, out int y)
    {
        var ok = GetCursorPos(out var p);
        (x, y) = (p.X, p.Y);
        return ok;
    }

    public static TimeSpan? IdleTime()
    {
        var info = new LastInputInfo { Size = (uint)Marshal.SizeOf<LastInputInfo>() };
        if (!GetLastInputInfo(ref info))
            return null;
        // Both are 32-bit tick counts; unsigned subtraction survives the 49.7-day wrap.
        return TimeSpan.FromMilliseconds(unchecked((uint)Environment.TickCount - info.Time));
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct Point { public int X, Y; }

    [StructLayout(LayoutKind.Sequential)]
    private struct LastInputInfo { public uint Size, Time; }

    [StructLayout(LayoutKind.Sequential)]
    private struct MouseInput { public int Dx, Dy; public uint MouseData, Flags, Time; public IntPtr ExtraInfo; }

    // MOUSEINPUT is the largest member of the INPUT union, so this has INPUT's size and layout.
    [StructLayout(LayoutKind.Sequential)]
    private struct Input { public uint Type; public MouseInput Mouse; }

    [DllImport("user32.dll")]
    private static extern uint SendInput(uint count, ref Input input, int size);

    [DllImport("user32.dll")]
    private static extern bool GetCursorPos(out Point point);

    [DllImport("user32.dll")]
    private static extern bool GetLastInputInfo(ref LastInputInfo info);
}

/// <summary>
/// Keeps display and system awake via SetThreadExecutionState. The state belongs to the calling
/// thread; both calls come from the UI thread, which lives as long as the app.
/// </summary>
internal sealed class WindowsKeepAwake : IKeepAwakeService
{
    private const uint EsContinuous = 0x80000000, EsSystemRequired = 0x1, EsDisplayRequired = 0x2;

    public void Enable() => _ = SetThreadExecutionState(EsContinuous | EsSystemRequired | EsDisplayRequired);

    public void Disable() => _ = SetThreadExecutionState(EsContinuous);

    [DllImport("kernel32.dll")]
    private static extern uint SetThreadExecutionState(uint flags);
}

/// <summary>Starts the app at sign-in through the per-user Run key.</summary>
[SupportedOSPlatform("windows")]
internal sealed class WindowsStartupManager : IStartupManager
{
    private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string ValueName = "AutoMouseMove";

    public bool IsEnabled()
    {
        using var key = Registry.CurrentUser.OpenSubKey(RunKey);
        return key?.GetValue(ValueName) is not null;
    }

    public void Enable()
    {
        using var key = Registry.CurrentUser.CreateSubKey(RunKey);
        // Quoted, since the install path may contain spaces.
        key.SetValue(ValueName, $"\"{Environment.ProcessPath}\"");
    }

    public void Disable()
    {
        using var key = Registry.CurrentUser.OpenSubKey(RunKey, writable: true);
        key?.DeleteValue(ValueName, throwOnMissingValue: false);
    }
}
