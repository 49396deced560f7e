/*
 * Supplies the App's theme brushes and fonts through deferred factory methods, each returning a
 * value when called. Color keys are resolved by FindStaticResource against the current
 * ActualThemeVariant, which throws when a key is missing. The CheckBox and TextControl factories
 * read one cached list built from ThemeBrushColorKeys, so that array's order must match the
 * indices they pass to ThemeBrush.
 */
namespace AutoMouseMove;

using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

public partial class App
{
    /// <summary>
    /// Slot i gives the color of ThemeBrush(i). For example, slot 12 is BorderColor for the resting
    /// TextControl border and slot 14 is AccentColor for the focused one. Repeated keys still yield
    /// one separate SolidColorBrush per slot, so inserting or removing an entry shifts every later
    /// index.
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

    /// <summary>
    /// Stays null until the first ThemeBrush call. ThemeBrush fills it only when it is null, so the
    /// colors stay those read under the theme variant active at that first call.
    /// </summary>
    private IReadOnlyList<SolidColorBrush>? _themeBrushes;

    // The deferred factories that PopulateLayout registers, each named by its key and in its
    // order. BuildBgBrush to BuildSuccessBrush are the ThemeBrushes entries (OutlineBrush takes
    // BorderColor); the CheckBox and TextControl brushes take CreateThemeBrushes by position,
    // built once and shared.
    private object BuildBgBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[0].ColorKey);
    private object BuildSurfaceBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[1].ColorKey);
    private object BuildRaisedBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[2].ColorKey);
    private object BuildSunkenBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[3].ColorKey);
    private object BuildOutlineBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[4].ColorKey);
    private object BuildBorderSubtleBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[5].ColorKey);
    private object BuildBorderTagBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[6].ColorKey);
    private object BuildTextBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[7].ColorKey);
    private object BuildTextSecondaryBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[8].ColorKey);
    private object BuildTextMutedBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[9].ColorKey);
    private object BuildAccentBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[10].ColorKey);
    private object BuildAccentHoverBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[11].ColorKey);
    private object BuildAccentPressedBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[12].ColorKey);
    private object BuildOnAccentBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[13].ColorKey);
    private object BuildAccentBadgeBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[14].ColorKey);
    private object BuildDangerBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[15].ColorKey);
    private object BuildDangerBadgeBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[16].ColorKey);
    private object BuildSuccessBrush(IServiceProvider? _) => CreateBrush(ThemeBrushes[17].ColorKey);
    /// <summary>
    /// The base URI resolves the avares path, and the text after '#' names the family to pick from
    /// the Fonts folder. The display font works the same way.
    /// </summary>
    private object BuildBodyFont(IServiceProvider? _) => new FontFamily(XamlBaseUri, "avares://AutoMouseMove/Assets/Fonts#Hanken Grotesk");
    private object BuildDisplayFont(IServiceProvider? _) => new FontFamily(XamlBaseUri, "avares://AutoMouseMove/Assets/Fonts#Bricolage Grotesque");
    // ToggleSwitch: the accent ramp with on-accent knobs when on; sunken or raised fill, a tag
    // stroke and a muted knob when off.
    private object BuildToggleSwitchFillOn(IServiceProvider? _) => CreateBrush("AccentColor");
    private object BuildToggleSwitchFillOnPointerOver(IServiceProvider? _) => CreateBrush("AccentHoverColor");
    private object BuildToggleSwitchFillOnPressed(IServiceProvider? _) => CreateBrush("AccentPressedColor");
    private object BuildToggleSwitchKnobFillOn(IServiceProvider? _) => CreateBrush("OnAccentColor");
    private object BuildToggleSwitchKnobFillOnPointerOver(IServiceProvider? _) => CreateBrush("OnAccentColor");
    private object BuildToggleSwitchKnobFillOnPressed(IServiceProvider? _) => CreateBrush("OnAccentColor");
    private object BuildToggleSwitchFillOff(IServiceProvider? _) => CreateBrush("SunkenColor");
    private object BuildToggleSwitchFillOffPointerOver(IServiceProvider? _) => CreateBrush("RaisedColor");
    private object BuildToggleSwitchStrokeOff(IServiceProvider? _) => CreateBrush("BorderTagColor");
    private object BuildToggleSwitchStrokeOffPointerOver(IServiceProvider? _) => CreateBrush("BorderTagColor");
    private object BuildToggleSwitchKnobFillOff(IServiceProvider? _) => CreateBrush("TextMutedColor");
    private object BuildToggleSwitchKnobFillOffPointerOver(IServiceProvider? _) => CreateBrush("TextMutedColor");
    /// <summary>
    /// Indices 0 to 8 are the CheckBox slots: 0 to 2 are the accent ramp for the checked fill, 3 is
    /// the accent stroke, 4 to 6 are the on-accent glyphs, 7 is the sunken unchecked fill and 8 is
    /// the tag-colored unchecked stroke.
    /// </summary>
    private object BuildCheckBoxCheckBackgroundFillChecked(IServiceProvider? _) => ThemeBrush(0);
    private object BuildCheckBoxCheckBackgroundFillCheckedPointerOver(IServiceProvider? _) => ThemeBrush(1);
    private object BuildCheckBoxCheckBackgroundFillCheckedPressed(IServiceProvider? _) => ThemeBrush(2);
    private object BuildCheckBoxCheckBackgroundStrokeChecked(IServiceProvider? _) => ThemeBrush(3);
    private object BuildCheckBoxCheckGlyphForegroundChecked(IServiceProvider? _) => ThemeBrush(4);
    private object BuildCheckBoxCheckGlyphForegroundCheckedPointerOver(IServiceProvider? _) => ThemeBrush(5);
    private object BuildCheckBoxCheckGlyphForegroundCheckedPressed(IServiceProvider? _) => ThemeBrush(6);
    private object BuildCheckBoxCheckBackgroundFillUnchecked(IServiceProvider? _) => ThemeBrush(7);
    private object BuildCheckBoxCheckBackgroundStrokeUnchecked(IServiceProvider? _) => ThemeBrush(8);
    /// <summary>
    /// Indices 9 to 20 are the TextControl slots: three surface backgrounds, then border,
    /// tag-colored hover border and accent focus border, then three text foregrounds and three
    /// muted placeholders.
    /// </summary>
    private object BuildTextControlBackground(IServiceProvider? _) => ThemeBrush(9);
    private object BuildTextControlBackgroundPointerOver(IServiceProvider? _) => ThemeBrush(10);
    private object BuildTextControlBackgroundFocused(IServiceProvider? _) => ThemeBrush(11);
    private object BuildTextControlBorderBrush(IServiceProvider? _) => ThemeBrush(12);
    private object BuildTextControlBorderBrushPointerOver(IServiceProvider? _) => ThemeBrush(13);
    private object BuildTextControlBorderBrushFocused(IServiceProvider? _) => ThemeBrush(14);
    private object BuildTextControlForeground(IServiceProvider? _) => ThemeBrush(15);
    private object BuildTextControlForegroundPointerOver(IServiceProvider? _) => ThemeBrush(16);
    private object BuildTextControlForegroundFocused(IServiceProvider? _) => ThemeBrush(17);
    private object BuildTextControlPlaceholderForeground(IServiceProvider? _) => ThemeBrush(18);
    private object BuildTextControlPlaceholderForegroundPointerOver(IServiceProvider? _) => ThemeBrush(19);
    private object BuildTextControlPlaceholderForegroundFocused(IServiceProvider? _) => ThemeBrush(20);
    /// <summary>
    /// This one bypasses the list and the color resources, so it keeps a fixed color whatever the
    /// theme variant.
    /// </summary>
    private object BuildTextControlSelectionHighlightColor(IServiceProvider? _) => CreateHighlightBrush();

    /// <summary>
    /// Any index outside 0 to 20 throws ArgumentOutOfRangeException from the list. After the first
    /// build, every caller with a given index shares the same brush instance.
    /// </summary>
    private SolidColorBrush ThemeBrush(int index) => (_themeBrushes ??= CreateThemeBrushes())[index];

    internal IReadOnlyList<SolidColorBrush> CreateThemeBrushes()
    {
        // ToList runs every lookup immediately and in array order. A missing color key therefore
        // throws on the first ThemeBrush call.
        return ThemeBrushColorKeys.Select(CreateBrushFromColorResource).ToList();
    }

    internal SolidColorBrush CreateBrushFromColorResource(string colorKey)
    {
        // The resource must be a boxed Color. The unboxing cast throws InvalidCastException for
        // any other type, such as a brush stored under that key.
        return new SolidColorBrush
        {
            Color = (Color)FindStaticResource(colorKey)
        };
    }

    internal static SolidColorBrush CreateHighlightBrush()
    {
        // FromUInt32 reads ARGB, so the leading 0x66 byte is the alpha, about 40 percent opacity.
        // Each call returns a new brush.
        return new SolidColorBrush { Color = Color.FromUInt32(0x66F5B83D) };
    }

    internal Border CreateOutlineBorder()
    {
        var border = new Border();
        border.BeginInit();
        border.BorderThickness = new Thickness(2);
        // TextBrush must resolve to an IBrush. FindStaticResource throws if the key is absent, and
        // the cast throws if the resource has some other type.
        border.BorderBrush = (IBrush?)FindStaticResource("TextBrush");
        border.CornerRadius = new CornerRadius(10);
        border.EndInit();
        return border;
    }

    private object FindStaticResource(string key)
    {
        // A key that exists but maps to null is treated the same as a missing key.
        if (TryGetResource(key, ActualThemeVariant, out var value) && value != null)
        {
            return value;
        }

        throw new KeyNotFoundException($"Static resource '{key}' not found.");
    }
}
