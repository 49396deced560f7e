namespace AutoMouseMove;

using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

public partial class App
{
    /// <summary>
    /// Order and duplicates matter: CreateThemeBrushes returns one brush per entry in this
    /// sequence, so callers index by position and repeated keys still yield separate brush
    /// instances.
    /// </summary>
    private static readonly string[] ThemeBrushColorKeys =
    [
        "AccentColor",
        "AccentHoverColor",
        "AccentPressedColor",
        "AccentColor",
        "OnAccentColor",
        "OnAccentColor",
        "OnAccentColor",
        "SunkenColor",
        "BorderTagColor",
        "SurfaceColor",
        "SurfaceColor",
        "SurfaceColor",
        "BorderColor",
        "BorderTagColor",
        "AccentColor",
        "TextColor",
        "TextColor",
        "TextColor",
        "TextMutedColor",
        "TextMutedColor",
        "TextMutedColor",
    ];

    internal IReadOnlyList<SolidColorBrush> CreateThemeBrushes()
    {
        return ThemeBrushColorKeys.Select(CreateBrushFromColorResource).ToList();
    }

    internal SolidColorBrush CreateBrushFromColorResource(string colorKey)
    {
        return new SolidColorBrush
        {
            Color = (Color)FindStaticResource(colorKey)
        };
    }

    internal static SolidColorBrush CreateHighlightBrush()
    {
        // Color.FromUInt32 reads ARGB, so the top byte 0x66 gives partial alpha (102 of 255, about
        // 40%) over the colour.
        return new SolidColorBrush { Color = Color.FromUInt32(0x66F5B83D) };
    }

    internal Border CreateOutlineBorder()
    {
        var border = new Border();
        border.BeginInit();
        border.BorderThickness = new Thickness(2);
        // The cast yields null if the resource is not an IBrush.
        border.BorderBrush = (IBrush?)FindStaticResource("TextBrush");
        border.CornerRadius = new CornerRadius(10);
        border.EndInit();
        return border;
    }

    /// <summary>
    /// Resolves against the current ActualThemeVariant and throws rather than returning null, so a
    /// missing or null resource fails at brush creation.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (TryGetResource(key, ActualThemeVariant, out var value) && value != null)
        {
            return value;
        }

        throw new KeyNotFoundException($"Static resource '{key}' not found.");
    }
}
