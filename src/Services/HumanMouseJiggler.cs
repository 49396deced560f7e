namespace AutoMouseMove.Services;

/// <summary>
/// Moves the pointer a few pixels out and back in small, slightly irregular steps, the
/// way a hand nudges a mouse, and reports whether the move really happened.
/// </summary>
internal sealed class HumanMouseJiggler(IMouseMover mover, Func<TimeSpan?> idleTime, ICursorPosition cursor)
{
    /// <summary>Input within this many seconds already counts as activity, so no move is made.</summary>
    internal const int UserActiveSeconds = 20;

    private int _running;

    public async Task<JiggleOutcome> JiggleAsync()
    {
        // A timer tick can arrive while a manual move is still stepping; the second caller backs off.
        if (Interlocked.Exchange(ref _running, 1) == 1)
            return JiggleOutcome.Busy;
        try
        {
            // Null means the idle time is unknown: move anyway.
            if (idleTime() is { } idle && idle < TimeSpan.FromSeconds(UserActiveSeconds))
                return JiggleOutcome.SkippedUserActive;
            if (!cursor.TryGetPosition(out var x0, out var y0))
                return JiggleOutcome.Blocked;

            var distance = Random.Shared.Next(3, 7);
            var angle = Random.Shared.NextDouble() * 2 * Math.PI;
            var dx = (int)Math.Round(distance * Math.Cos(angle));
            var dy = (int)Math.Round(distance * Math.Sin(angle));
            // A pointer parked against a screen edge cannot go further out, so the opposite
            // direction is tried once before the move counts as blocked.
            for (var attempt = 0; attempt < 2; attempt++, dx = -dx, dy = -dy)
            {
                var ok = await StepAsync(dx, dy);
                var seen = cursor.TryGetPosition(out var x1, out var y1);
                // Come back by the distance really travelled (an edge may have clipped it), or by
                // the requested one when the far point could not be read.
                ok &= await StepAsync(seen ? x0 - x1 : -dx, seen ? y0 - y1 : -dy);
                if (!ok || !seen)
                    return JiggleOutcome.Blocked;
                if (x1 != x0 || y1 != y0)
                    return JiggleOutcome.Moved;
            }
            // The pointer never left its place: locked session or missing permission.
            return JiggleOutcome.Blocked;
        }
        finally
        {
            Volatile.Write(ref _running, 0);
        }
    }

    // One pixel-ish step at a time with a short random pause, so the whole jiggle stays well
    // under a second. Stops at the first failed move.
    private async Task<bool> StepAsync(int dx, int dy)
    {
        var steps = Math.Max(Math.Abs(dx), Math.Abs(dy));
        int doneX = 0, doneY = 0;
        for (var i = 1; i <= steps; i++)
        {
            var x = (int)Math.Round((double)dx * i / steps);
            var y = (int)Math.Round((double)dy * i / steps);
            if (!mover.MoveBy(x - doneX, y - doneY))
                return false;
            (doneX, doneY) = (x, y);
            await Task.Delay(Random.Shared.Next(4, 17));
        }
        return true;
    }
}
