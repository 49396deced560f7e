using System.Runtime.InteropServices;
using AutoMouseMove.Services;

namespace AutoMouseMove.Tests;

/// <summary>The real X11 classes; they run where there is a display (.ci/run starts Xvfb).</summary>
public class X11Tests
{
    [Fact]
    public async Task A_jiggle_moves_the_real_pointer_out_and_back_and_counts_as_input()
    {
        if (!OperatingSystem.IsLinux() || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            return;
        Assert.True(OsServices.Cursor.TryGetPosition(out var x, out var y));
        var unknownIdle = new HumanMouseJiggler(OsServices.MouseMover, () => null, OsServices.Cursor);
        Assert.Equal(JiggleOutcome.Moved, await unknownIdle.JiggleAsync());
        Assert.True(OsServices.Cursor.TryGetPosition(out var backX, out var backY));
        Assert.Equal((x, y), (backX, backY));

        // The fake input restarted the X idle time, so the next cycle sees an active user.
        Assert.InRange(OsServices.IdleTime()!.Value, TimeSpan.Zero, TimeSpan.FromSeconds(5));
        var realIdle = new HumanMouseJiggler(OsServices.MouseMover, OsServices.IdleTime, OsServices.Cursor);
        Assert.Equal(JiggleOutcome.SkippedUserActive, await realIdle.JiggleAsync());

        // Keep-awake holds off a one-second screen saver; a second Enable is undone by one Disable.
        var display = XOpenDisplay(IntPtr.Zero);
        XSetScreenSaver(display, 1, 0, 0, 0);
        try
        {
            OsServices.KeepAwake.Enable();
            OsServices.KeepAwake.Enable();
            await Task.Delay(2500);
            Assert.Equal(ScreenSaverOff, SaverState(display));
            OsServices.KeepAwake.Disable();
            await Task.Delay(2500);
            Assert.Equal(ScreenSaverOn, SaverState(display));
        }
        finally
        {
            XSetScreenSaver(display, -1, -1, 2, 2);
            XCloseDisplay(display);
        }
    }

    private const int ScreenSaverOff = 0, ScreenSaverOn = 1;

    private static int SaverState(IntPtr display)
    {
        XScreenSaverQueryInfo(display, XDefaultRootWindow(display), out var info);
        return info.State;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct XScreenSaverInfo
    {
        public nuint Window;
        public int State, Kind;
        public nuint TilOrSince, Idle, EventMask;
    }

    [DllImport("libX11.so.6")]
    private static extern IntPtr XOpenDisplay(IntPtr name);

    [DllImport("libX11.so.6")]
    private static extern int XCloseDisplay(IntPtr display);

    [DllImport("libX11.so.6")]
    private static extern nuint XDefaultRootWindow(IntPtr display);

    [DllImport("libX11.so.6")]
    private static extern int XSetScreenSaver(IntPtr display, int timeout, int interval, int preferBlanking, int allowExposures);

    [DllImport("libXss.so.1")]
    private static extern int XScreenSaverQueryInfo(IntPtr display, nuint drawable, out XScreenSaverInfo info);
}
