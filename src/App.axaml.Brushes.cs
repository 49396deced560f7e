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

    private IReadOnlyList<SolidColorBrush>? _themeBrushes;

    // The deferred factories that PopulateLayout registers, in its order. Build_1–18 are the
    // ThemeBrushes entries (OutlineBrush takes BorderColor); Build_33–53 take CreateThemeBrushes
    // by position, built once and shared.
    private object Build_1(IServiceProvider? _) => CreateBrush(ThemeBrushes[0].ColorKey);
    private object Build_2(IServiceProvider? _) => CreateBrush(ThemeBrushes[1].ColorKey);
    private object Build_3(IServiceProvider? _) => CreateBrush(ThemeBrushes[2].ColorKey);
    private object Build_4(IServiceProvider? _) => CreateBrush(ThemeBrushes[3].ColorKey);
    private object Build_5(IServiceProvider? _) => CreateBrush(ThemeBrushes[4].ColorKey);
    private object Build_6(IServiceProvider? _) => CreateBrush(ThemeBrushes[5].ColorKey);
    private object Build_7(IServiceProvider? _) => CreateBrush(ThemeBrushes[6].ColorKey);
    private object Build_8(IServiceProvider? _) => CreateBrush(ThemeBrushes[7].ColorKey);
    private object Build_9(IServiceProvider? _) => CreateBrush(ThemeBrushes[8].ColorKey);
    private object Build_10(IServiceProvider? _) => CreateBrush(ThemeBrushes[9].ColorKey);
    private object Build_11(IServiceProvider? _) => CreateBrush(ThemeBrushes[10].ColorKey);
    private object Build_12(IServiceProvider? _) => CreateBrush(ThemeBrushes[11].ColorKey);
    private object Build_13(IServiceProvider? _) => CreateBrush(ThemeBrushes[12].ColorKey);
    private object Build_14(IServiceProvider? _) => CreateBrush(ThemeBrushes[13].ColorKey);
    private object Build_15(IServiceProvider? _) => CreateBrush(ThemeBrushes[14].ColorKey);
    private object Build_16(IServiceProvider? _) => CreateBrush(ThemeBrushes[15].ColorKey);
    private object Build_17(IServiceProvider? _) => CreateBrush(ThemeBrushes[16].ColorKey);
    private object Build_18(IServiceProvider? _) => CreateBrush(ThemeBrushes[17].ColorKey);
    private object Build_19(IServiceProvider? _) => new FontFamily(XamlBaseUri, "avares://AutoMouseMove/Assets/Fonts#Hanken Grotesk");
    private object Build_20(IServiceProvider? _) => new FontFamily(XamlBaseUri, "avares://AutoMouseMove/Assets/Fonts#Bricolage Grotesque");
    // ToggleSwitch: the accent ramp with on-accent knobs when on; sunken or raised fill, a tag
    // stroke and a muted knob when off.
    private object Build_21(IServiceProvider? _) => CreateBrush("AccentColor");
    private object Build_22(IServiceProvider? _) => CreateBrush("AccentHoverColor");
    private object Build_23(IServiceProvider? _) => CreateBrush("AccentPressedColor");
    private object Build_24(IServiceProvider? _) => CreateBrush("OnAccentColor");
    private object Build_25(IServiceProvider? _) => CreateBrush("OnAccentColor");
    private object Build_26(IServiceProvider? _) => CreateBrush("OnAccentColor");
    private object Build_27(IServiceProvider? _) => CreateBrush("SunkenColor");
    private object Build_28(IServiceProvider? _) => CreateBrush("RaisedColor");
    private object Build_29(IServiceProvider? _) => CreateBrush("BorderTagColor");
    private object Build_30(IServiceProvider? _) => CreateBrush("BorderTagColor");
    private object Build_31(IServiceProvider? _) => CreateBrush("TextMutedColor");
    private object Build_32(IServiceProvider? _) => CreateBrush("TextMutedColor");
    private object Build_33(IServiceProvider? _) => ThemeBrush(0);
    private object Build_34(IServiceProvider? _) => ThemeBrush(1);
    private object Build_35(IServiceProvider? _) => ThemeBrush(2);
    private object Build_36(IServiceProvider? _) => ThemeBrush(3);
    private object Build_37(IServiceProvider? _) => ThemeBrush(4);
    private object Build_38(IServiceProvider? _) => ThemeBrush(5);
    private object Build_39(IServiceProvider? _) => ThemeBrush(6);
    private object Build_40(IServiceProvider? _) => ThemeBrush(7);
    private object Build_41(IServiceProvider? _) => ThemeBrush(8);
    private object Build_42(IServiceProvider? _) => ThemeBrush(9);
    private object Build_43(IServiceProvider? _) => ThemeBrush(10);
    private object Build_44(IServiceProvider? _) => ThemeBrush(11);
    private object Build_45(IServiceProvider? _) => ThemeBrush(12);
    private object Build_46(IServiceProvider? _) => ThemeBrush(13);
    private object Build_47(IServiceProvider? _) => ThemeBrush(14);
    private object Build_48(IServiceProvider? _) => ThemeBrush(15);
    private object Build_49(IServiceProvider? _) => ThemeBrush(16);
    private object Build_50(IServiceProvider? _) => ThemeBrush(17);
    private object Build_51(IServiceProvider? _) => ThemeBrush(18);
    private object Build_52(IServiceProvider? _) => ThemeBrush(19);
    private object Build_53(IServiceProvider? _) => ThemeBrush(20);
    private object Build_54(IServiceProvider? _) => CreateHighlightBrush();
    private object Build_55(IServiceProvider? _) => CreateOutlineBorder();

    private SolidColorBrush ThemeBrush(int index) => (_themeBrushes ??= CreateThemeBrushes())[index];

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
