/*
 * Builds the application's dark look and its tray icon in code. PopulateLayout first registers
 * named colors and deferred brush and font factories in the application resources. It then adds
 * the Fluent theme, appends selector-based styles whose setter values are resolved from those
 * resources, and finally installs a tray icon with an Open/Quit menu. AddStyle, Set, Classes and
 * ButtonPresenter only assemble Avalonia style objects, while StaticResource resolves a key once,
 * at the moment it is called. Order matters: every key a style names must already be registered,
 * and a style appended later overrides an earlier one (including Fluent's defaults) wherever both
 * match the same control.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Path = Avalonia.Controls.Shapes.Path;

namespace AutoMouseMove {
    public partial class App : Avalonia.Application {
        /// <summary>
        /// Runs the whole theme setup in one pass. It takes the service provider only to hand it to
        /// the Fluent theme constructor.
        /// </summary>
        private void PopulateLayout(IServiceProvider serviceProvider) {
            // Forcing the dark variant makes the Fluent theme pick its dark resources, so controls
            // not restyled below still match the dark palette defined here.
            RequestedThemeVariant = ThemeVariant.Dark;

            // The cast gives access to AddDeferred on the concrete ResourceDictionary; if
            // Resources held a different IResourceDictionary implementation, this line would throw
            // InvalidCastException.
            var resources = (ResourceDictionary)Resources;
            // Plain colors are stored eagerly as Color values. They are the raw palette that the
            // deferred brush entries below can be built from.
            resources.Add("BgColor", Color.FromUInt32(0xFF0F1217));
            resources.Add("SurfaceColor", Color.FromUInt32(0xFF171B22));
            resources.Add("RaisedColor", Color.FromUInt32(0xFF1F242D));
            resources.Add("SunkenColor", Color.FromUInt32(0xFF12151B));
            resources.Add("BorderColor", Color.FromUInt32(0xFF2A303B));
            resources.Add("BorderSubtleColor", Color.FromUInt32(0xFF1F242D));
            resources.Add("BorderTagColor", Color.FromUInt32(0xFF3A4250));
            resources.Add("TextColor", Color.FromUInt32(0xFFF2F0EA));
            resources.Add("TextSecondaryColor", Color.FromUInt32(0xFFC9CFDA));
            resources.Add("TextMutedColor", Color.FromUInt32(0xFFA6ADBA));
            resources.Add("AccentColor", Color.FromUInt32(0xFFF5B83D));
            resources.Add("AccentHoverColor", Color.FromUInt32(0xFFF8C862));
            resources.Add("AccentPressedColor", Color.FromUInt32(0xFFE0A52F));
            resources.Add("OnAccentColor", Color.FromUInt32(0xFF17130A));
            resources.Add("AccentBadgeColor", Color.FromUInt32(0xFF2B2412));
            resources.Add("DangerColor", Color.FromUInt32(0xFFFF9B7A));
            resources.Add("DangerBadgeColor", Color.FromUInt32(0xFF2E1C17));
            resources.Add("SuccessColor", Color.FromUInt32(0xFF7FD6B2));
            // Deferred entries run their factory on first lookup rather than at registration. A
            // StaticResource call below that names one of these keys is what triggers the factory,
            // so each Build method has to be able to run at that point.
            resources.AddDeferred("BgBrush", BuildBgBrush);
            resources.AddDeferred("SurfaceBrush", BuildSurfaceBrush);
            resources.AddDeferred("RaisedBrush", BuildRaisedBrush);
            resources.AddDeferred("SunkenBrush", BuildSunkenBrush);
            resources.AddDeferred("OutlineBrush", BuildOutlineBrush);
            resources.AddDeferred("BorderSubtleBrush", BuildBorderSubtleBrush);
            resources.AddDeferred("BorderTagBrush", BuildBorderTagBrush);
            resources.AddDeferred("TextBrush", BuildTextBrush);
            resources.AddDeferred("TextSecondaryBrush", BuildTextSecondaryBrush);
            resources.AddDeferred("TextMutedBrush", BuildTextMutedBrush);
            resources.AddDeferred("AccentBrush", BuildAccentBrush);
            resources.AddDeferred("AccentHoverBrush", BuildAccentHoverBrush);
            resources.AddDeferred("AccentPressedBrush", BuildAccentPressedBrush);
            resources.AddDeferred("OnAccentBrush", BuildOnAccentBrush);
            resources.AddDeferred("AccentBadgeBrush", BuildAccentBadgeBrush);
            resources.AddDeferred("DangerBrush", BuildDangerBrush);
            resources.AddDeferred("DangerBadgeBrush", BuildDangerBadgeBrush);
            resources.AddDeferred("SuccessBrush", BuildSuccessBrush);
            // Fonts are deferred like the brushes, so their factories run only when a style first
            // asks for BodyFont or DisplayFont through StaticResource.
            resources.AddDeferred("BodyFont", BuildBodyFont);
            resources.AddDeferred("DisplayFont", BuildDisplayFont);
            // These keys carry the accent names the Fluent theme looks up. Defining them in
            // application resources swaps Fluent's accent for the same gold values as AccentColor
            // and its hover and pressed shades, with three lighter and three darker steps.
            resources.Add("SystemAccentColor", Color.FromUInt32(0xFFF5B83D));
            resources.Add("SystemAccentColorLight1", Color.FromUInt32(0xFFF8C862));
            resources.Add("SystemAccentColorLight2", Color.FromUInt32(0xFFFAD688));
            resources.Add("SystemAccentColorLight3", Color.FromUInt32(0xFFFCE4AE));
            resources.Add("SystemAccentColorDark1", Color.FromUInt32(0xFFE0A52F));
            resources.Add("SystemAccentColorDark2", Color.FromUInt32(0xFFC48E25));
            resources.Add("SystemAccentColorDark3", Color.FromUInt32(0xFFA5761C));
            // These keys, like the check box and text control groups that follow, reuse names that
            // Fluent control templates resolve by key. Registering them here recolors toggle
            // switches, check boxes and text inputs without restyling their templates.
            resources.AddDeferred("ToggleSwitchFillOn", BuildToggleSwitchFillOn);
            resources.AddDeferred("ToggleSwitchFillOnPointerOver", BuildToggleSwitchFillOnPointerOver);
            resources.AddDeferred("ToggleSwitchFillOnPressed", BuildToggleSwitchFillOnPressed);
            resources.AddDeferred("ToggleSwitchKnobFillOn", BuildToggleSwitchKnobFillOn);
            resources.AddDeferred("ToggleSwitchKnobFillOnPointerOver", BuildToggleSwitchKnobFillOnPointerOver);
            resources.AddDeferred("ToggleSwitchKnobFillOnPressed", BuildToggleSwitchKnobFillOnPressed);
            resources.AddDeferred("ToggleSwitchFillOff", BuildToggleSwitchFillOff);
            resources.AddDeferred("ToggleSwitchFillOffPointerOver", BuildToggleSwitchFillOffPointerOver);
            resources.AddDeferred("ToggleSwitchStrokeOff", BuildToggleSwitchStrokeOff);
            resources.AddDeferred("ToggleSwitchStrokeOffPointerOver", BuildToggleSwitchStrokeOffPointerOver);
            resources.AddDeferred("ToggleSwitchKnobFillOff", BuildToggleSwitchKnobFillOff);
            resources.AddDeferred("ToggleSwitchKnobFillOffPointerOver", BuildToggleSwitchKnobFillOffPointerOver);
            resources.AddDeferred("CheckBoxCheckBackgroundFillChecked", BuildCheckBoxCheckBackgroundFillChecked);
            resources.AddDeferred("CheckBoxCheckBackgroundFillCheckedPointerOver", BuildCheckBoxCheckBackgroundFillCheckedPointerOver);
            resources.AddDeferred("CheckBoxCheckBackgroundFillCheckedPressed", BuildCheckBoxCheckBackgroundFillCheckedPressed);
            resources.AddDeferred("CheckBoxCheckBackgroundStrokeChecked", BuildCheckBoxCheckBackgroundStrokeChecked);
            resources.AddDeferred("CheckBoxCheckGlyphForegroundChecked", BuildCheckBoxCheckGlyphForegroundChecked);
            resources.AddDeferred("CheckBoxCheckGlyphForegroundCheckedPointerOver", BuildCheckBoxCheckGlyphForegroundCheckedPointerOver);
            resources.AddDeferred("CheckBoxCheckGlyphForegroundCheckedPressed", BuildCheckBoxCheckGlyphForegroundCheckedPressed);
            resources.AddDeferred("CheckBoxCheckBackgroundFillUnchecked", BuildCheckBoxCheckBackgroundFillUnchecked);
            resources.AddDeferred("CheckBoxCheckBackgroundStrokeUnchecked", BuildCheckBoxCheckBackgroundStrokeUnchecked);
            resources.AddDeferred("TextControlBackground", BuildTextControlBackground);
            resources.AddDeferred("TextControlBackgroundPointerOver", BuildTextControlBackgroundPointerOver);
            resources.AddDeferred("TextControlBackgroundFocused", BuildTextControlBackgroundFocused);
            resources.AddDeferred("TextControlBorderBrush", BuildTextControlBorderBrush);
            resources.AddDeferred("TextControlBorderBrushPointerOver", BuildTextControlBorderBrushPointerOver);
            resources.AddDeferred("TextControlBorderBrushFocused", BuildTextControlBorderBrushFocused);
            resources.AddDeferred("TextControlForeground", BuildTextControlForeground);
            resources.AddDeferred("TextControlForegroundPointerOver", BuildTextControlForegroundPointerOver);
            resources.AddDeferred("TextControlForegroundFocused", BuildTextControlForegroundFocused);
            resources.AddDeferred("TextControlPlaceholderForeground", BuildTextControlPlaceholderForeground);
            resources.AddDeferred("TextControlPlaceholderForegroundPointerOver", BuildTextControlPlaceholderForegroundPointerOver);
            resources.AddDeferred("TextControlPlaceholderForegroundFocused", BuildTextControlPlaceholderForegroundFocused);
            resources.AddDeferred("TextControlSelectionHighlightColor", BuildTextControlSelectionHighlightColor);

            // The theme is added before any custom style. Because a later entry in Styles wins
            // when both match, every AddStyle below can override Fluent defaults for the same
            // property.
            Styles.Add(new FluentTheme(serviceProvider));

            // Alpha is zero in this ARGB value, so the brush paints nothing. Being immutable, the
            // one instance is reused by every setter below that needs a see-through background.
            var transparent = new ImmutableSolidColorBrush(0x00FFFFFFu);

            // Is<Window> matches Window and any subclass, unlike the OfType selectors used
            // elsewhere, so derived windows also get the base background, text color, font and
            // 14-pixel size.
            AddStyle(Selectors.Is<Window>(null),
                Set(TemplatedControl.BackgroundProperty, StaticResource("BgBrush")),
                Set(TemplatedControl.ForegroundProperty, StaticResource("TextBrush")),
                Set(TemplatedControl.FontFamilyProperty, StaticResource("BodyFont")),
                Set(TemplatedControl.FontSizeProperty, 14d));

            // A card is a raised panel with a 1-pixel outline. Its 16-pixel corners are larger
            // than the inset's 10, so nested insets look tighter than their container.
            AddStyle(Classes<Border>("card"),
                Set(Border.BackgroundProperty, StaticResource("SurfaceBrush")),
                Set(Border.BorderBrushProperty, StaticResource("OutlineBrush")),
                Set(Border.BorderThicknessProperty, new Thickness(1)),
                Set(Border.CornerRadiusProperty, new CornerRadius(16)),
                Set(Decorator.PaddingProperty, new Thickness(18)));

            AddStyle(Classes<Border>("inset"),
                Set(Border.BackgroundProperty, StaticResource("SunkenBrush")),
                Set(Border.BorderBrushProperty, StaticResource("OutlineBrush")),
                Set(Border.BorderThicknessProperty, new Thickness(1)),
                Set(Border.CornerRadiusProperty, new CornerRadius(10)),
                Set(Decorator.PaddingProperty, new Thickness(12)));

            // Both classes must be present. Only the border brush changes; background, radius and
            // padding still come from the plain inset style above.
            AddStyle(Classes<Border>("inset", "danger"),
                Set(Border.BorderBrushProperty, StaticResource("DangerBrush")));

            // A separator is a Border made into a 1-pixel-high line filled with the subtle border
            // brush; its width comes from layout.
            AddStyle(Classes<Border>("separator"),
                Set(Layoutable.HeightProperty, 1d),
                Set(Border.BackgroundProperty, StaticResource("BorderSubtleBrush")));

            // A corner radius of half the 12-pixel size (6) turns the square into a circle.
            AddStyle(Classes<Border>("brandDot"),
                Set(Layoutable.WidthProperty, 12d),
                Set(Layoutable.HeightProperty, 12d),
                Set(Border.CornerRadiusProperty, new CornerRadius(6)),
                Set(Border.BackgroundProperty, StaticResource("AccentBrush")),
                Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));

            // As with the dot, a radius of 22 on a 44 by 44 border makes a circular badge.
            AddStyle(Classes<Border>("iconBadge"),
                Set(Layoutable.WidthProperty, 44d),
                Set(Layoutable.HeightProperty, 44d),
                Set(Border.CornerRadiusProperty, new CornerRadius(22)),
                Set(Border.BackgroundProperty, StaticResource("AccentBadgeBrush")),
                Set(Border.BorderBrushProperty, StaticResource("BorderTagBrush")),
                Set(Border.BorderThicknessProperty, new Thickness(1)));

            AddStyle(Classes<Border>("iconBadge", "danger"),
                Set(Border.BackgroundProperty, StaticResource("DangerBadgeBrush")));

            // Child() matches only a Path that is a direct child of the badge border, so a Path
            // nested deeper inside it keeps its own stroke.
            AddStyle(Classes<Border>("iconBadge").Child().OfType<Path>(),
                Set(Shape.StrokeProperty, StaticResource("AccentBrush")),
                Set(Shape.StrokeThicknessProperty, 2d),
                Set(Shape.StrokeLineCapProperty, PenLineCap.Round),
                Set(Shape.StrokeJoinProperty, PenLineJoin.Round),
                Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));

            // Appended after the general badge icon rule, so for a danger badge this stroke
            // replaces the accent stroke while width, caps, joins and centering still apply.
            AddStyle(Classes<Border>("iconBadge", "danger").Child().OfType<Path>(),
                Set(Shape.StrokeProperty, StaticResource("DangerBrush")));

            // The 8,3,8,3 padding gives a short, wide status tag; its text and dot colors are set
            // by the descendant rules that follow.
            AddStyle(Classes<Border>("pill"),
                Set(Border.BackgroundProperty, StaticResource("RaisedBrush")),
                Set(Border.BorderBrushProperty, StaticResource("BorderTagBrush")),
                Set(Border.BorderThicknessProperty, new Thickness(1)),
                Set(Border.CornerRadiusProperty, new CornerRadius(7)),
                Set(Decorator.PaddingProperty, new Thickness(8, 3, 8, 3)),
                Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));

            // Descendant() reaches a TextBlock at any depth inside the pill, not just a direct
            // child.
            AddStyle(Classes<Border>("pill").Descendant().OfType<TextBlock>(),
                Set(TextBlock.FontSizeProperty, 12d),
                Set(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                Set(TextBlock.ForegroundProperty, StaticResource("TextMutedBrush")));

            AddStyle(Classes<Border>("pill").Descendant().OfType<Ellipse>(),
                Set(Shape.FillProperty, StaticResource("TextMutedBrush")));

            // Background and border both use the badge brush, so the outline blends into the fill
            // while the text and dot switch to the accent color below.
            AddStyle(Classes<Border>("pill", "running"),
                Set(Border.BackgroundProperty, StaticResource("AccentBadgeBrush")),
                Set(Border.BorderBrushProperty, StaticResource("AccentBadgeBrush")));

            AddStyle(Classes<Border>("pill", "running").Descendant().OfType<TextBlock>(),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentBrush")));

            AddStyle(Classes<Border>("pill", "running").Descendant().OfType<Ellipse>(),
                Set(Shape.FillProperty, StaticResource("AccentBrush")));

            // A blocked pill keeps the RaisedBrush background from the plain pill style; only its
            // outline, text and dot turn to the danger color.
            AddStyle(Classes<Border>("pill", "blocked"),
                Set(Border.BorderBrushProperty, StaticResource("DangerBrush")));

            AddStyle(Classes<Border>("pill", "blocked").Descendant().OfType<TextBlock>(),
                Set(TextBlock.ForegroundProperty, StaticResource("DangerBrush")));

            AddStyle(Classes<Border>("pill", "blocked").Descendant().OfType<Ellipse>(),
                Set(Shape.FillProperty, StaticResource("DangerBrush")));

            // Letter spacing is in pixels, so -0.4 tightens the 22-pixel display heading slightly.
            AddStyle(Classes<TextBlock>("title"),
                Set(TextBlock.FontFamilyProperty, StaticResource("DisplayFont")),
                Set(TextBlock.FontWeightProperty, FontWeight.Bold),
                Set(TextBlock.FontSizeProperty, 22d),
                Set(TextBlock.LetterSpacingProperty, -0.4));

            AddStyle(Classes<TextBlock>("eyebrow"),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentBrush")),
                Set(TextBlock.FontSizeProperty, 12d),
                Set(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                Set(TextBlock.LetterSpacingProperty, 1d));

            AddStyle(Classes<TextBlock>("cardTitle"),
                Set(TextBlock.FontFamilyProperty, StaticResource("DisplayFont")),
                Set(TextBlock.FontWeightProperty, FontWeight.Bold),
                Set(TextBlock.FontSizeProperty, 16d),
                Set(TextBlock.LetterSpacingProperty, -0.2));

            AddStyle(Classes<TextBlock>("label"),
                Set(TextBlock.FontSizeProperty, 12d),
                Set(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                Set(TextBlock.LetterSpacingProperty, 0.8),
                Set(TextBlock.ForegroundProperty, StaticResource("TextMutedBrush")));

            // The counter draws in the accent color by default. Adding the idle class mutes it
            // through the next rule, which overrides only the foreground.
            AddStyle(Classes<TextBlock>("counter"),
                Set(TextBlock.FontFamilyProperty, StaticResource("DisplayFont")),
                Set(TextBlock.FontWeightProperty, FontWeight.Bold),
                Set(TextBlock.FontSizeProperty, 38d),
                Set(TextBlock.LetterSpacingProperty, -0.6),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentBrush")));

            AddStyle(Classes<TextBlock>("counter", "idle"),
                Set(TextBlock.ForegroundProperty, StaticResource("TextMutedBrush")));

            AddStyle(Classes<TextBlock>("secondary"),
                Set(TextBlock.ForegroundProperty, StaticResource("TextSecondaryBrush")));

            AddStyle(Classes<TextBlock>("muted"),
                Set(TextBlock.ForegroundProperty, StaticResource("TextMutedBrush")),
                Set(TextBlock.FontSizeProperty, 13d));

            // Medium weight plus the danger brush sets warning text apart from muted text at the
            // same 13-pixel size.
            AddStyle(Classes<TextBlock>("warning"),
                Set(TextBlock.ForegroundProperty, StaticResource("DangerBrush")),
                Set(TextBlock.FontSizeProperty, 13d),
                Set(TextBlock.FontWeightProperty, FontWeight.Medium));

            // One Cursor object is created here and shared by every TextBlock that matches.
            AddStyle(Classes<TextBlock>("link"),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentBrush")),
                Set(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                Set(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)));

            // A class name beginning with a colon becomes a pseudo-class match, so this rule
            // applies only while the pointer is over a link, adding the hover color and underline.
            AddStyle(Classes<TextBlock>("link", ":pointerover"),
                Set(TextBlock.ForegroundProperty, StaticResource("AccentHoverBrush")),
                Set(TextBlock.TextDecorationsProperty, TextDecorations.Underline));

            // OfType matches TextBox exactly, not subclasses. The 44-pixel minimum height is the
            // same one used for NumericUpDown and the styled buttons, so the controls line up in a
            // row.
            AddStyle(Selectors.OfType<TextBox>(null),
                Set(Layoutable.MinHeightProperty, 44d),
                Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(10)),
                Set(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                Set(TemplatedControl.PaddingProperty, new Thickness(12, 0, 12, 0)));

            AddStyle(Selectors.OfType<NumericUpDown>(null),
                Set(Layoutable.MinHeightProperty, 44d),
                Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(10)),
                Set(NumericUpDown.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                Set(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));

            // The spinner's repeat buttons are reached through the template boundary and given a
            // transparent background so they sit on the control's own fill.
            AddStyle(Selectors.OfType<ButtonSpinner>(null).Template().OfType<RepeatButton>(),
                Set(TemplatedControl.BackgroundProperty, transparent));

            // The presenter inside the decrease button gets rounded right-hand corners only (the
            // order is top-left, top-right, bottom-right, bottom-left), matching the outer rounded
            // edge on that side.
            AddStyle(Selectors.OfType<ButtonSpinner>(null).Template().OfType<RepeatButton>().Name("PART_DecreaseButton")
                    .Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"),
                Set(ContentPresenter.CornerRadiusProperty, new CornerRadius(0, 9, 9, 0)));

            // The inner text box rounds only its left corners, so its square right edge meets the
            // spinner buttons without a visible gap.
            AddStyle(Selectors.OfType<NumericUpDown>(null).Template().OfType<TextBox>().Name("PART_TextBox"),
                Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(10, 0, 0, 10)));

            AddStyle(Selectors.OfType<CheckBox>(null),
                Set(TemplatedControl.ForegroundProperty, StaticResource("TextSecondaryBrush")));

            // Or() applies these shared sizing and focus settings to all three button classes; the
            // per-class rules after it add colors only.
            AddStyle(Selectors.Or(Classes<Button>("primary"), Classes<Button>("secondary"), Classes<Button>("danger")),
                Set(Layoutable.MinHeightProperty, 44d),
                Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(10)),
                Set(TemplatedControl.PaddingProperty, new Thickness(18, 0, 18, 0)),
                Set(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                Set(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                Set(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                Set(Control.FocusAdornerProperty, new FuncTemplate<Control>(CreateOutlineBorder)));

            AddStyle(Classes<Button>("primary"),
                Set(TemplatedControl.BackgroundProperty, StaticResource("AccentBrush")),
                Set(TemplatedControl.BorderBrushProperty, StaticResource("AccentBrush")),
                Set(TemplatedControl.ForegroundProperty, StaticResource("OnAccentBrush")),
                Set(TemplatedControl.FontWeightProperty, FontWeight.Bold));

            // Hover, pressed and disabled colors are set on the template's content presenter,
            // where the Fluent button template applies its own state colors. Setting the Button's
            // properties alone would not take over these states.
            AddStyle(ButtonPresenter("primary", ":pointerover"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("AccentHoverBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("AccentHoverBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("OnAccentBrush")));

            AddStyle(ButtonPresenter("primary", ":pressed"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("AccentPressedBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("AccentPressedBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("OnAccentBrush")));

            // A disabled primary button drops the accent fill and looks like a neutral raised
            // surface with muted text.
            AddStyle(ButtonPresenter("primary", ":disabled"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("RaisedBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("OutlineBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("TextMutedBrush")));

            // The secondary button is transparent at rest and gains a raised fill on hover and a
            // sunken one when pressed.
            AddStyle(Classes<Button>("secondary"),
                Set(TemplatedControl.BackgroundProperty, transparent),
                Set(TemplatedControl.BorderBrushProperty, StaticResource("OutlineBrush")),
                Set(TemplatedControl.ForegroundProperty, StaticResource("TextBrush")),
                Set(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));

            AddStyle(ButtonPresenter("secondary", ":pointerover"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("RaisedBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("BorderTagBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("TextBrush")));

            AddStyle(ButtonPresenter("secondary", ":pressed"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("SunkenBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("BorderTagBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("TextBrush")));

            // Danger keeps the danger brush for text and border in every state shown; only the
            // background changes, to the danger badge fill on hover and to the sunken brush when
            // pressed.
            AddStyle(Classes<Button>("danger"),
                Set(TemplatedControl.BackgroundProperty, transparent),
                Set(TemplatedControl.BorderBrushProperty, StaticResource("DangerBrush")),
                Set(TemplatedControl.ForegroundProperty, StaticResource("DangerBrush")),
                Set(TemplatedControl.FontWeightProperty, FontWeight.SemiBold));

            AddStyle(ButtonPresenter("danger", ":pointerover"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("DangerBadgeBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("DangerBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("DangerBrush")));

            AddStyle(ButtonPresenter("danger", ":pressed"),
                Set(ContentPresenter.BackgroundProperty, StaticResource("SunkenBrush")),
                Set(ContentPresenter.BorderBrushProperty, StaticResource("DangerBrush")),
                Set(ContentPresenter.ForegroundProperty, StaticResource("DangerBrush")));

            var trayIcon = new TrayIcon {
                Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://AutoMouseMove/Assets/app-icon.ico"))),
                ToolTipText = "Auto Mouse Mover"
            };
            trayIcon.Clicked += TrayIcon_OnClicked;

            var openMenuItem = new NativeMenuItem { Header = "Open" };
            openMenuItem.Click += OpenMenuItem_OnClick;
            var quitMenuItem = new NativeMenuItem { Header = "Quit" };
            quitMenuItem.Click += QuitMenuItem_OnClick;

            // Items appear in insertion order: Open, a separator, then Quit.
            var trayMenu = new NativeMenu();
            trayMenu.Items.Add(openMenuItem);
            trayMenu.Items.Add(new NativeMenuItemSeparator());
            trayMenu.Items.Add(quitMenuItem);
            trayIcon.Menu = trayMenu;

            // Attaching the collection to the application makes the icon and its menu part of the
            // running app; the click handlers wired above are called from here on.
            TrayIcon.SetIcons(this, new TrayIcons { trayIcon });
        }

        /// <summary>
        /// Setters are added in array order, and the new style is appended after every style
        /// already present. Calling AddStyle later therefore gives a rule precedence over earlier
        /// ones that match the same control.
        /// </summary>
        private void AddStyle(Selector selector, params SetterBase[] setters) {
            var style = new Style { Selector = selector };
            foreach (var setter in setters) {
                style.Setters.Add(setter);
            }
            Styles.Add(style);
        }

        /// <summary>
        /// Wraps the Setter constructor so the style list stays compact; a null value is passed
        /// through unchanged.
        /// </summary>
        private static Setter Set(AvaloniaProperty property, object? value) {
            return new Setter(property, value);
        }

        /// <summary>
        /// Resolves the key immediately through the application's resource lookup, running a
        /// deferred factory on first use. The returned object is stored in the Setter as a fixed
        /// value, so replacing the resource later does not restyle anything. A missing key throws
        /// KeyNotFoundException during setup.
        /// </summary>
        private object? StaticResource(string key) {
            if (TryGetResource(key, null, out var value)) {
                return value;
            }
            throw new KeyNotFoundException($"Static resource '{key}' not found.");
        }

        /// <summary>
        /// Starts from a type selector with no parent and appends one class per argument. For
        /// example, Classes&lt;Border&gt;("pill", "running") matches a Border carrying both
        /// classes; with no arguments only the type is matched.
        /// </summary>
        private static Selector Classes<T>(params string[] classes) where T : StyledElement {
            Selector selector = Selectors.OfType<T>(null);
            foreach (var name in classes) {
                selector = selector.Class(name);
            }
            return selector;
        }

        /// <summary>
        /// Builds the chain from a Button with the given class and pseudo-class, through its
        /// template, to the ContentPresenter named PART_ContentPresenter. For example, ("danger",
        /// ":pressed") targets a pressed danger button's presenter.
        /// </summary>
        private static Selector ButtonPresenter(string buttonClass, string pseudoClass) {
            return Classes<Button>(buttonClass, pseudoClass).Template().OfType<ContentPresenter>().Name("PART_ContentPresenter");
        }
    }
}
