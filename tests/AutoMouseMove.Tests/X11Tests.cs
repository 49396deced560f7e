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

        OsServices.KeepAwake.Enable();
        OsServices.KeepAwake.Disable();
    }
}
