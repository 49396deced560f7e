using AutoMouseMove.Services;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;

namespace AutoMouseMove.Tests;

public class AutomationTests
{
    [AvaloniaFact]
    public void Toggle_starts_and_stops_the_move_timer_and_keep_awake()
    {
        var rig = new Rig();
        var window = rig.Create();
        var toggle = Rig.Find<ToggleSwitch>(window, "ChkActive");
        // Active by default and no licence port: automation runs from the start.
        Assert.True(window.IsMoveTimerRunning);
        Assert.True(rig.KeepAwake.Enabled);
        Assert.Equal("Running", Rig.Find<TextBlock>(window, "LblStatus").Text);

        toggle.IsChecked = false;
        Assert.False(window.IsMoveTimerRunning);
        Assert.False(rig.KeepAwake.Enabled);
        Assert.Equal("00:00", Rig.Find<TextBlock>(window, "LblTime").Text);
        Assert.False(Rig.Find<TextBlock>(window, "LblLastOutcome").IsVisible);
        Assert.Equal("Paused", Rig.Find<TextBlock>(window, "LblStatus").Text);
        Assert.False(rig.Prefs.IsActive);

        toggle.IsChecked = true;
        Assert.True(window.IsMoveTimerRunning);
        Assert.True(rig.KeepAwake.Enabled);
        Assert.True(rig.Prefs.IsActive);
    }

    [AvaloniaFact]
    public async Task Each_move_outcome_shows_its_label_and_warning()
    {
        var rig = new Rig();
        var window = rig.Create();
        var outcome = Rig.Find<TextBlock>(window, "LblLastOutcome");
        var warning = Rig.Find<TextBlock>(window, "LblMoveWarning");

        rig.Pointer.Follows = false;
        await window.MoveOnceAsync();
        Assert.True(warning.IsVisible);
        Assert.False(outcome.IsVisible);

        rig.Pointer.Follows = true;
        await window.MoveOnceAsync();
        Assert.False(warning.IsVisible);
        Assert.StartsWith("Mouse moved at ", outcome.Text);
        Assert.Equal((100, 100), (rig.Pointer.X, rig.Pointer.Y));

        rig.Idle = TimeSpan.FromSeconds(3);
        var moves = rig.Pointer.Moves;
        await window.MoveOnceAsync();
        Assert.StartsWith("No move needed at ", outcome.Text);
        Assert.Equal(moves, rig.Pointer.Moves);
    }

    [AvaloniaFact]
    public void Start_with_the_OS_box_enables_and_disables_the_startup_entry()
    {
        var rig = new Rig();
        var box = Rig.Find<CheckBox>(rig.Create(), "StartWithOsCheckBox");
        box.IsChecked = true;
        box.IsChecked = false;
        Assert.Equal(["Enable", "Disable"], rig.Startup.Calls);
    }

    [AvaloniaFact]
    public void Interval_box_clamps_to_one_to_four_minutes_and_persists()
    {
        var rig = new Rig();
        new AppPreferences { EachMinutesMoving = 9 }.Save(rig.PrefsPath);
        var window = rig.Create();
        var minutes = Rig.Find<NumericUpDown>(window, "NumMinutes");
        Assert.Equal(4, minutes.Value);

        minutes.Value = 2;
        Assert.Equal(2, rig.Prefs.EachMinutesMoving);
        // A typed fraction counts as the box shows it.
        minutes.Value = 2.6m;
        Assert.Equal(3, rig.Prefs.EachMinutesMoving);
    }

    [AvaloniaFact]
    public void Save_and_hide_persists_and_hides_and_closing_only_hides()
    {
        var rig = new Rig();
        var window = rig.Create();
        window.Show();
        Rig.Find<NumericUpDown>(window, "NumMinutes").Value = 1;
        Rig.Find<ToggleSwitch>(window, "ChkActive").IsChecked = false;
        File.Delete(rig.PrefsPath);

        Rig.Find<Button>(window, "BtnSave").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.False(window.IsVisible);
        Assert.Equal((false, 1), (rig.Prefs.IsActive, rig.Prefs.EachMinutesMoving));

        window.Show();
        window.Close();
        Assert.False(window.IsVisible);
        window.Show();
        Assert.True(window.IsVisible);
    }
}

public class JigglerTests
{
    private static HumanMouseJiggler Jiggler(FakePointer pointer, TimeSpan? idle = null) => new(pointer, () => idle, pointer);

    [Fact]
    public async Task Moves_out_and_back_when_the_user_is_idle_or_idle_is_unknown()
    {
        var pointer = new FakePointer();
        Assert.Equal(JiggleOutcome.Moved, await Jiggler(pointer).JiggleAsync());
        Assert.Equal(JiggleOutcome.Moved, await Jiggler(pointer, TimeSpan.FromSeconds(20)).JiggleAsync());
        Assert.True(pointer.Moves >= 4);
        Assert.Equal((100, 100), (pointer.X, pointer.Y));
    }

    [Fact]
    public async Task Skips_under_twenty_seconds_of_idle()
    {
        var pointer = new FakePointer();
        Assert.Equal(JiggleOutcome.SkippedUserActive, await Jiggler(pointer, TimeSpan.FromSeconds(19.9)).JiggleAsync());
        Assert.Equal(0, pointer.Moves);
    }

    [Fact]
    public async Task Is_blocked_when_the_cursor_stays_put_or_a_move_fails()
    {
        Assert.Equal(JiggleOutcome.Blocked, await Jiggler(new FakePointer { Follows = false }).JiggleAsync());
        Assert.Equal(JiggleOutcome.Blocked, await Jiggler(new FakePointer { MoveSucceeds = false }).JiggleAsync());
    }

    [Fact]
    public async Task A_second_jiggle_while_one_runs_is_busy()
    {
        var jiggler = Jiggler(new FakePointer());
        var first = jiggler.JiggleAsync();
        Assert.Equal(JiggleOutcome.Busy, await jiggler.JiggleAsync());
        Assert.Equal(JiggleOutcome.Moved, await first);
    }
}

public class LinuxStartupTests
{
    [Fact]
    public void Autostart_entry_is_written_read_and_removed_under_home()
    {
        if (!OperatingSystem.IsLinux())
            return;
        var startup = new LinuxStartupManager();
        var entry = Path.Combine(Environment.GetEnvironmentVariable("HOME")!, ".config", "autostart", "AutoMouseMove.desktop");
        Assert.False(startup.IsEnabled());

        startup.Enable();
        Assert.True(startup.IsEnabled());
        Assert.Contains($"Exec=\"{Environment.ProcessPath}\"", File.ReadAllText(entry));

        startup.Disable();
        Assert.False(startup.IsEnabled());
        Assert.False(File.Exists(entry));
    }
}
