using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace AutoMouseMove.Tests;

public class StartTests
{
    private static Color PaletteColor(string key)
    {
        Assert.True(Application.Current!.TryGetResource(key, null, out var value));
        return (Color)value!;
    }

    [AvaloniaFact]
    public void Window_gets_the_theme_and_the_tray_icon_its_menu()
    {
        var window = new Rig().Create();
        window.Show();

        var card = window.GetVisualDescendants().OfType<Border>().First(b => b.Classes.Contains("card"));
        Assert.Equal(PaletteColor("SurfaceColor"), ((ISolidColorBrush)card.Background!).Color);
        var save = Rig.Find<Button>(window, "BtnSave");
        Assert.Equal(PaletteColor("AccentColor"), ((ISolidColorBrush)save.Background!).Color);
        Assert.Equal("Hanken Grotesk", window.FontFamily.Name);
        Assert.StartsWith("Auto Mouse Move v", window.Title);

        var tray = Assert.Single(TrayIcon.GetIcons(Application.Current!)!);
        Assert.Equal(["Open", "Quit"], tray.Menu!.Items.OfType<NativeMenuItem>().Where(i => i is not NativeMenuItemSeparator).Select(i => i.Header));
    }
}
